/*
 * Describes one medicine at one pharmacy by its codes, name and presentation, with price and stock
 * typed as numbers rather than text.
 */
namespace SistemaDeFarmaciasAPI.Models
{
    public class IndividualMedicamento
    {
        public string cod_tfc { get; set; }
        public string cod_interno_farmacia { get; set; }
        public string cod_gtin { get; set; }
        public string cod_farmacia { get; set; }
        public string nombre { get; set; }
        public string presentacion { get; set; }
        public decimal precio { get; set; }
        public int stock { get; set; }
    }
}
