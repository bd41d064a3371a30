/*
 * One uploaded price row. Every field is a string, so the price and stock text are held unparsed.
 */
namespace SistemaDeFarmaciasAPI.DTOs
{
    public class CargaItemsDTO
    {

        public string codigo_tfc { get; set; }

        public string codigo_interno { get; set; }

        public string nuevo_precio { get; set; }

        public string stock_actual { get; set; }

        public string codigo_barra { get; set; }

        public string descripcion_interna { get; set; }

    }
}
