/*
 * One medicine in a search answer, with the pharmacies offering it and the average price and
 * distance across them. nombre, indicaciones and activo start with fixed text, so they are never
 * null unless a caller assigns null to them.
 */
using SistemaDeFarmaciasAPI.Entities;
using System.Collections.Generic;

namespace SistemaDeFarmaciasAPI.DTOS.BusquedaDTOs
{
    public class BusquedaMedicamentoItemDTO
    {
        public string nombre { get; set; } = "Lorem ipsum dolor sit, amet.";
        public string indicaciones { get; set; } = "Lorem ipsum dolor sit amet consectetur adipiscing elit porttitor, " +
            "lacinia magnis class conubia natoque nostra fusce et, arcu aliquam ad imperdiet laoreet ultricies suscipit. " +
            "Etiam mus bibendum ante nisl fermentum curabitur, quam inceptos pharetra dictum.";
        public string activo { get; set; } = "Lorem ipsum dolor sit";
        public List<BusquedaMedicamentoFarmaciaDTO> farmacias { get; set; }
        public decimal precioPromedio { get; set; }
        public double distanciaPromedio { get; set; }
    }
}
