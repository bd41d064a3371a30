/*
 * Person data sent out to clients, mirroring Person with a nested UserDTO and four role flags.
 * createdAt is nullable but defaults to the local time at which this DTO is constructed, unless a
 * value is assigned.
 */
using System;

namespace SistemaDeFarmaciasAPI.DTOs
{
    public class PersonDTO
    {
        public int Id { get; set; }
        public string uid { get; set; }
        public string name { get; set; }
        public string lastName { get; set; }
        public string rut { get; set; }
        public string email { get; set; }
        public UserDTO user { get; set; }
        public bool isSuperAdmin { get; set; }
        public bool isAdminLocal { get; set; }
        public bool isUsuarioNormal { get; set; }
        public bool isRepresentantelegal { get; set; }
        public DateTime? createdAt { get; set; } = DateTime.Now;
    }
}
