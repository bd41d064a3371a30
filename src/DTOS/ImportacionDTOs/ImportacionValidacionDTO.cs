/*
 * Pairs a price row with the DataAnnotations ValidationResult entries gathered for it.
 */
using SistemaDeFarmaciasAPI.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.DTOs.ImportacionDTOs
{
    public class ImportacionValidacionDTO
    {
        public ICollection<ValidationResult> resultados { get; set; }
        public EPrecioFarmacia ePrecioFarmacia { get; set; }
    }
}
