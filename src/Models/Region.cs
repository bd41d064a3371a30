/*
 * Pairs a region's code with its name.
 */
namespace SistemaDeFarmaciasAPI.Models
{
    public class Region
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
    }
}
