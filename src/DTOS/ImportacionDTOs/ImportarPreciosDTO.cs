/*
 * Import request that names a pharmacy by farmaciaId and lists the concept pairs to import prices
 * for.
 */
using SistemaDeFarmaciasAPI.DTOS.BusquedaDTOs;
using System.Collections.Generic;

namespace SistemaDeFarmaciasAPI.DTOs.ImportacionDTOs
{
    public class ImportarPreciosDTO
    {
        public string farmaciaId { get; set; }
        public List<BuscarUnionPcMcDTO> buscarUnionPcMcDTOs { get; set; }
    }
}
