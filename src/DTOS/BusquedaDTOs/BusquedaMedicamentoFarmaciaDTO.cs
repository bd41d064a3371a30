/*
 * One pharmacy offering a searched medicine, with its price as a decimal and its distance as a
 * double.
 */
using SistemaDeFarmaciasAPI.Entities;

namespace SistemaDeFarmaciasAPI.DTOS.BusquedaDTOs
{
    public class BusquedaMedicamentoFarmaciaDTO
    {
        public EFarmacia EFarmacia { get; set; }
        public decimal precio { get; set; }
        public double distancia { get; set; }
    }
}
