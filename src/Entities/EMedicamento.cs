/*
 * A medicine, keyed by a cod_tfc string of at most 32 characters, the same limit EPrecioFarmacia
 * and EHistorialPrecio put on cod_tfc. It carries optional codes, naming and packaging text, a
 * two-character bioequivalente value and an update time. It also lists the price entries held for
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class EMedicamento
    {
        [Key]
        [StringLength(32)]
        public string cod_tfc { get; set; }
        [StringLength(50)]
        public string? cod_isp { get; set; }
        [StringLength(50)]
        public string? cod_gtin { get; set; }
        [StringLength(150)]
        public string nombre { get; set; }
        public int unidades { get; set; }
        [StringLength(150)]
        public string? presentacion { get; set; }
        [StringLength(150)]
        public string? laboratorio { get; set; }
        [StringLength(2)]
        public string? bioequivalente { get; set; }
        [StringLength(100)]
        public string estado { get; set; }
        public DateTime fecha_actualizacion { get; set; }
        [StringLength(150)]
        public string? marca { get; set; }

        public List<EPrecioFarmacia> EPrecioFarmacias { get; set; }


    }
}
