/*
 * One session log entry holding rut, type and ipAddress. openSession defaults to the time of
 * construction, and closeSession stays null unless it is set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class LogLogging
    {
        public int Id { get; set; }
        [StringLength(10)]
        public string rut { get; set; }
        [StringLength(50)]
        public string type { get; set; }
        public DateTime openSession { get; set; } = DateTime.Now;
        public string ipAddress { get; set ; }
        public DateTime? closeSession { get; set; }
    }
}
