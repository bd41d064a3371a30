/*
 * One audit entry naming the table, the key of the row touched, a one-character transaction type,
 * the user and the IP address. It is stamped with the local time of construction.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class LogTransaction
    {
        public int Id { get; set; }
        [StringLength(80)]
        public string tableName { get; set; }
        [StringLength(80)]
        public string ipAddess { get; set; }
        [StringLength(180)]
        public string idPk { get; set; }
        [StringLength(1)]
        public string typeTransaction { get; set; }
        [StringLength(80)]
        public string userTransaction { get; set; }
        public DateTime createdAt { get; set; } = DateTime.Now;
    }
}
