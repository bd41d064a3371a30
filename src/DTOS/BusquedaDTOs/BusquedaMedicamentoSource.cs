/*
 * Search source row: an ATC code, a _PC concept id with its preferred term, and Sustancia.
 */
namespace SistemaDeFarmaciasAPI.DTOS.BusquedaDTOs
{
    public class BusquedaMedicamentoSource
    {
        public string ATC { get; set; }
        public string ConceptID_PC { get; set; }
        public string Termino_Preferido_PC { get; set; }
        public string Sustancia { get; set; }
    }
}
