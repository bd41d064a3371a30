/*
 * Carries one medicine's price, stock, stock bounds and last update time at one pharmacy, with
 * numbers already typed.
 */
using System;

namespace SistemaDeFarmaciasAPI.DTOs.CargaIndividualDTOs
{
    public class SalidaHistorialPrecio
    {
        public string cod_tfc { get; set; }
        public string cod_farmacia { get; set; }
        public decimal precio { get; set; }
        public int stock { get; set; }
        public int stock_min { get; set; }
        public int stock_max { get; set; }
        public DateTime fecha_actualizacion { get; set; }
    }
}
