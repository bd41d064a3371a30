/*
 * Profile update input. The email format is checked only when an email is present, since
 * EmailAddress treats null as valid.
 */
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.DTOS.UserDTOS
{
    public class UpdateUserDTO
    {
        public string name { get; set; }
        public string lastName { get; set; }

        [EmailAddress(ErrorMessage = "Email no válido")]
        public string email { get; set; }
    }
}
