/*
 * A pharmacy, keyed by a codigo string of at most 20 characters, the same limit EPrecioFarmacia
 * and EHistorialPrecio put on cod_farmacia. Besides name, address and contact text, it holds
 * latitud and longitud as doubles and several two-character columns. It also has collections
 * linking it to its prices, its people and its uploads.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class EFarmacia
    {
        /// <summary>
        /// [Key] makes this string the primary key, so the pharmacy has no separate int Id.
        /// </summary>
        [Key]
        [StringLength(20)]
        public string codigo { get; set; }
        [StringLength(150)]
        public string? nombre { get; set; }
        [StringLength(150)]
        public string? direccion { get; set; }
        [StringLength(20)]
        public string? telefono { get; set; }
        public int numero { get; set; }
        [Required]
        public double latitud { get; set; }
        [Required]
        public double longitud { get; set; }
        [StringLength(80)]
        public string tipo { get; set; }
        [StringLength(2)]
        public string estado { get; set; }
        [StringLength(2)]
        public string alopatica { get; set; }
        [StringLength(2)]
        public string homeopatica { get; set; }
        [StringLength(2)]
        public string movil { get; set; }
        [StringLength(13)]
        public string? rut { get; set; }
        [StringLength(150)]
        public string? razon_social { get; set; }
        [StringLength(140)]
        public string? nombre_fantasia { get; set; }
        [StringLength(50)]
        public string region { get; set; }
        [StringLength(50)]
        public string comuna { get; set; }

        public List<EPrecioFarmacia> EPrecioFarmacias { get; set; }

        public List<EPersonFarmacias> EPersonFarmacias { get; set; }

        public List<ECarga> ECargas { get; set; }
    }
}
