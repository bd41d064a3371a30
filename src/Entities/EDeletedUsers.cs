/*
 * Records that a user, given by IdUser, was deleted, and when.
 */
using System;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class EDeletedUsers
    {
        public string IdUser { get; set; }
        public DateTime fecha_eliminacion { get; set; }
    }
}
