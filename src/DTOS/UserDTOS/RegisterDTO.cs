/*
 * Registration input. EmailAddress rejects a malformed email but treats null as valid, so a
 * missing email still passes. The three booleans default to false.
 */
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.DTOS.UserDTOS
{
    public class RegisterDTO
    {
        [EmailAddress(ErrorMessage = "Email no valido")]
        public string email { get; set; }
        public string name { get; set; }
        public string lastName { get; set; }
        public string rut { get; set; }
        public bool esSuperAdmin { get; set; }
        public bool esAdminLocal { get; set; }
        public bool isRepresentantelegal { get; set; }
    }
}
