/*
 * Login request body: password must be present, while rut carries no validation attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.DTOS.AuthDTOS
{
    public class LoginDTO
    {
        public string rut { get; set; }

        [Required]
        public string password { get; set; }
    }
}
