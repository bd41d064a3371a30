/*
 * A pharmacy's price and stock for one medicine, identified by the pair cod_tfc and cod_farmacia,
 * whose lengths match the keys of EMedicamento and EFarmacia. Price and stock have separate update
 * times. EHistorialPrecios gathers the stored snapshots of this entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class EPrecioFarmacia
    {
        [StringLength(32)]
        [Required]
        public string cod_tfc { get; set; }
        [StringLength(20)]
        [Required]
        public string cod_farmacia { get; set; }
        [Required]
        public decimal precio { get; set; }
        [Required]
        public int stock { get; set; }
        public int stock_min { get; set; }
        public int stock_max { get; set; }
        public string? codigo_barra_framacia { get; set; }
        public string? codigo_interno_farmacia { get; set; }
        public string? descripcion_interna_farmacia { get; set; }
        public DateTime fecha_actualizacion { get; set; }
        public DateTime fecha_actualizacion_stock { get; set; }
        public EFarmacia? EFarmacia { get; set; }
        public EMedicamento? EMedicamento { get; set; }
        public List<EHistorialPrecio>? EHistorialPrecios { get; set; }
    }
}
