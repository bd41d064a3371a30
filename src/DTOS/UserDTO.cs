/*
 * User data sent out to clients: identity fields such as id, userName and email, a single role
 * string, and a list of EAction entries.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SistemaDeFarmaciasAPI.Entities;

namespace SistemaDeFarmaciasAPI.DTOs
{
    public class UserDTO
    {
        public string id { get; set; }
        public string userName { get; set; }
        public string normalizedUserName { get; set; }
        public string email { get; set; }
        public string phoneNumber { get; set; }
        public string role { get; set; }
        public List<EAction> actions { get; set; }
    }
}
