/*
 * One stored snapshot of a price entry. It holds the codes for the medicine and pharmacy, the
 * price, unit price and stock levels, the time of change, and optionally the Person involved. The
 * lengths of cod_tfc and cod_farmacia match the keys of EMedicamento and EFarmacia.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class EHistorialPrecio
    {
        public int Id { get; set; }
        [StringLength(32)]
        public string? cod_tfc { get; set; }
        [StringLength(20)]
        public string? cod_farmacia { get; set; }
        [StringLength(50)]
        public string? cod_isp { get; set; }
        [StringLength(50)]
        public string? cod_gtin { get; set; }
        [Required]
        public DateTime fecha_actualizacion { get; set; }
        public decimal precio { get; set; }
        public decimal precio_unidad { get; set; }
        public int stock { get; set; }
        public int stock_min { get; set; }
        public int stock_max { get; set; }
        [StringLength(2)]
        public string? tipo_actualizacion { get; set; }
        public int? personId { get; set; }
        public Person Person { get; set; }
        public EPrecioFarmacia EPrecioFarmacia { get; set; }
    }
}
