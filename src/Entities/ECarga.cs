/*
 * Record of one file upload for a pharmacy. It holds counts of total, correct and failed rows,
 * status text, the file name and directory, and who uploaded it. It carries cod_farmacia with an
 * EFarmacia navigation and an optional Person through personId, and it lists its ECargaItemFallido
 * rows.
 */
using System;
using System.Collections.Generic;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class ECarga
    {
        public int Id { get; set; }
        public string nombre_archivo { get; set; }
        public int total_registros { get; set; }
        public int total_registros_correctos { get; set; }
        public int total_registros_erroneos { get; set; }
        public string estado_carga { get; set; }
        /// <summary>
        /// Start and end both default to the time of construction, so fecha_carga_fin equals
        /// fecha_carga_inicio until it is set.
        /// </summary>
        public DateTime fecha_carga_inicio { get; set; } = DateTime.Now;
        public DateTime fecha_carga_fin { get; set; } = DateTime.Now;
        public string observaciones_carga { get; set; }
        public string directorio_archivo { get; set; }
        public DateTime fecha_creacion { get; set; } = DateTime.Now;
        public string cod_farmacia { get; set; }
        public string rut_farmacia_carga { get; set; }
        public string tipo_accion { get; set; }
        public int? personId { get; set; }
        public Person Person { get; set; }
        public EFarmacia EFarmacia { get; set; }

        public List<ECargaItemFallido> ECargaItemFallido { get; set; }
    }
}
