/*
 * Medicine search answer: one resultado plus a list of alternativas, all in the same item shape.
 */
using System.Collections.Generic;

namespace SistemaDeFarmaciasAPI.DTOS.BusquedaDTOs
{
    public class BusquedaMedicamentoDTO
    {
        public BusquedaMedicamentoItemDTO resultado { get; set; }
        public List<BusquedaMedicamentoItemDTO> alternativas { get; set; }
    }
}
