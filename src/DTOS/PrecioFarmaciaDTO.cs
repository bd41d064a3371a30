/*
 * Price row with PascalCase names, holding the same six fields as CargaItemsDTO as unparsed
 * strings.
 */
namespace SistemaDeFarmaciasAPI.DTOs
{
    public class PrecioFarmaciaDTO
    {

        public string CodigoTFC { get; set; }

        public string CodigoInterno { get; set; }

        public string NuevoPrecio { get; set; }

        public string StockActual { get; set; }

        public string CodigoBarra { get; set; }

        public string DescripcionInterna { get; set; }
    }
}
