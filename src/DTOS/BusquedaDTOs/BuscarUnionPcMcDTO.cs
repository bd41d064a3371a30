/*
 * Pairs two concept records side by side, each given as a ConceptID, a DescriptionID_TP and a
 * Termino_Preferido, with the _PC trio and the _MC trio.
 */
namespace SistemaDeFarmaciasAPI.DTOS.BusquedaDTOs
{
    public class BuscarUnionPcMcDTO
    {
        public string ConceptID_PC { get; set; }
        public string DescriptionID_TP_PC { get; set; }
        public string Termino_Preferido_PC { get; set; }
        public string ConceptID_MC { get; set; }
        public string DescriptionID_TP_MC { get; set; }
        public string Termino_Preferido_MC { get; set; }
    }
}
