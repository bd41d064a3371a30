/*
 * Holds a ClaveÚnica user's RolUnico part: the RUN number and its check digit, both as text.
 */
namespace SistemaDeFarmaciasAPI.Models
{
    public class UserClaveUnica
    {
        public RolUnico RolUnico { get; set; }
    }

    public class RolUnico
    {
        public string numero { get; set; }
        public string DV { get; set; }
    }
}
