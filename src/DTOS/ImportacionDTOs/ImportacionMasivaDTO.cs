/*
 * Bulk import form: cod_farmacia is required, while file is an uploaded IFormFile with no
 * validation attribute.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.DTOs.ImportacionDTOs
{
    public class ImportacionMasivaDTO
    {
        [Required]
        public String cod_farmacia { get; set; }
        public IFormFile file { get; set; }
    }
}
