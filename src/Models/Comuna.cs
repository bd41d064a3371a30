/*
 * Pairs a commune's code with its name.
 */
namespace SistemaDeFarmaciasAPI.Models
{
    public class Comuna
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
    }
}
