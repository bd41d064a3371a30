/*
 * Outcome of finishing one import row. success starts true, so a new instance reports success
 * until it is set to false.
 */
namespace SistemaDeFarmaciasAPI.DTOs.ImportacionDTOs
{
    public class ImportacionFinalizacionDTO
    {
        public bool success { get; set; } = true;
        public string errorMessage { get; set; }
        public PrecioFarmaciaDTO precioFarmaciaDTO { get; set; }
    }
}
