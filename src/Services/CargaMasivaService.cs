/*
 * Handles bulk price loads from CSV files. validate checks that an upload exists and ends in .csv,
 * and ReadCSVFile turns its rows into PrecioFarmaciaDTO items. GenerateCargaMasiva summarises a
 * finished load as an ECarga whose status comes from the error count, and SaveRegistrosFallidos
 * queues the rejected rows under that load's id. The two writers render lists back to CSV for
 * download. Every read or write failure is rethrown as a plain Exception carrying the inner
 * message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.DTOs;
using SistemaDeFarmaciasAPI.DTOs.ImportacionDTOs;
using SistemaDeFarmaciasAPI.Entities;
using CsvHelper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace SistemaDeFarmaciasAPI.Services
{
    public class CargaMasivaService
    {
        private const String CSV_FILE_EXTENSION = ".csv";
        public static void validate(ImportacionMasivaDTO importacionMasivaDTO)
        {
            if (importacionMasivaDTO.file == null) throw new Exception("No se recibió ningún archivo CSV");
            // The extension comparison is case-sensitive, so a file named precios.CSV is rejected.
            if (Path.GetExtension(importacionMasivaDTO.file.FileName) != CSV_FILE_EXTENSION) throw new Exception("El archivo no tiene extensión CSV");

        }
        /// <summary>
        /// Save CSV file into Memory
        /// </summary>
        public static List<PrecioFarmaciaDTO> ReadCSVFile(Stream stream)
        {
            // A file that is empty or holds only a header returns an empty list, because the
            // header read and the loop find no data rows.
            var preciosFarmacia = new List<PrecioFarmaciaDTO>();
            try
            {
                // Disposing the StreamReader also disposes the caller's stream, so that stream
                // cannot be reused after this call.
                using (var reader = new StreamReader(stream))
                using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture, false))
                {
                    //Read Header to Skip
                    csv.Read();
                    //process the lines
                    while (csv.Read())
                    {
                        // Columns are mapped by position 0 to 5, not by header name, so the file's
                        // column order must match these fields; all values stay as strings here.
                        var cargaItemPrecioFarmacia = new PrecioFarmaciaDTO
                        {
                            CodigoTFC= csv.GetField(0),
                            CodigoInterno = csv.GetField(1),
                            NuevoPrecio = csv.GetField(2),
                            StockActual = csv.GetField(3),
                            CodigoBarra = csv.GetField(4),
                            DescripcionInterna = csv.GetField(5),

                            
                        };
                        preciosFarmacia.Add(cargaItemPrecioFarmacia);   
                    };

                    return preciosFarmacia;
                }

            }
            catch (Exception E)
            {
                // Wraps any read or parse failure in a plain Exception whose text ends with the
                // inner message.
                throw new Exception("Ocurrio un error al leer el archivo csv :" + E.Message);
            }
        }

        /// <summary>
        /// función que genera un objeto del tipo ECarga basado en los parametros obtenidos.
        /// </summary>
        public static ECarga GenerateCargaMasiva(EFarmacia farmacia, int totalRegistros, int successItems, int wrongItems, Person person)
        {
            // The name is built from local time to the minute, so two loads in the same minute get
            // the same name.
            var nombreArchivo =  "Carga " + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            var estadoCarga = "OK";
            var observaciones = "Sin Observaciones";
            // Traced: 10 rows with 10 wrong gives ERROR; 10 rows with 3 wrong gives OK_ERROR and
            // "3 registros presentan observaciones."; 10 rows with 0 wrong stays OK. A load with 0
            // rows and 0 wrong also passes this first test and is marked ERROR.
            if (totalRegistros == wrongItems) {
                estadoCarga = "ERROR";
                observaciones = "Todos los registros presentan observaciones.";
            } else if (wrongItems >= 1) {
                estadoCarga = "OK_ERROR";
                observaciones = wrongItems.ToString() + " registros presentan observaciones.";
            }

            var eCarga = new ECarga
            {
                personId = person.Id,
                estado_carga = estadoCarga,
                observaciones_carga = observaciones,
                nombre_archivo = nombreArchivo,
                cod_farmacia = farmacia.codigo,
                rut_farmacia_carga = farmacia.rut,
                total_registros = totalRegistros,
                total_registros_correctos = successItems,
                total_registros_erroneos = wrongItems
            };

            return eCarga;
        }
        /// <summary>
        /// función para guardar los registros fallidos en la tabla que alimenta
        /// la descarga del CSV
        /// </summary>
        public static void SaveRegistrosFallidos(int IdCarga, List<ImportacionFinalizacionDTO> importacionFinalizacionDTOs, ApplicationDbContext _context)
        {
           
            // Rows are only added to the context and reach the database when the caller saves it.
            // Each row is linked to its load by copying IdCarga into EcargaId, and an empty list
            // adds nothing.
            foreach (var importacionFinalizacion in importacionFinalizacionDTOs)
            {
                var cargaItemFallido = new ECargaItemFallido
                {
                    EcargaId = IdCarga, //variable para relacionar los registros fallidos con su carga.
                    codigo_tfc = importacionFinalizacion.precioFarmaciaDTO.CodigoTFC,
                    codigo_interno = importacionFinalizacion.precioFarmaciaDTO.CodigoInterno,
                    nuevo_precio = importacionFinalizacion.precioFarmaciaDTO.NuevoPrecio,
                    stock_actual = importacionFinalizacion.precioFarmaciaDTO.StockActual,
                    codigo_barra = importacionFinalizacion.precioFarmaciaDTO.CodigoBarra,
                    descripcion_interna = importacionFinalizacion.precioFarmaciaDTO.DescripcionInterna,
                    desc_error = importacionFinalizacion.errorMessage
                };
                _context.ECargaItemFallido.Add(cargaItemFallido);


            }


        }

        /// <summary>
        /// Write CSV File to the MemoryCollection
        /// </summary>
        public static MemoryStream WriteCSVFile(List<CargaItemFallidoDTO> items)
        {
            try
            {
                MemoryStream mStream;
                using (var mStr = new MemoryStream())
                {

                    using (var sw = new StreamWriter(mStr))
                    using (var csv = new CsvWriter(sw, CultureInfo.InvariantCulture, false))
                    {
                        // Records are written with CsvHelper's default mapping of the DTO's public
                        // members, with a header row first.
                        csv.WriteRecords(items);
                        // Flushing pushes the StreamWriter's buffered text into mStr before
                        // ToArray copies its bytes. The copy is wrapped in a new MemoryStream
                        // positioned at the start, which stays usable after mStr and the writers
                        // are disposed.
                        sw.Flush();
                        var buffer = mStr.ToArray();
                        mStream = new MemoryStream(buffer);
                    }
                }
                return mStream;
            }
            catch (Exception E)
            {
                throw new Exception("Ocurrio un error al leer el archivo csv :" + E.Message);
            }
        }

        /// <summary>
        /// Write CSV File to the MemoryCollection
        /// </summary>
        public static MemoryStream WriteCSVFileCarga(List<CargaItemsDTO> items)
        {
            try
            {
                MemoryStream mStream;
                using (var mStr = new MemoryStream())
                {
                    using (var sw = new StreamWriter(mStr))
                    using (var csv = new CsvWriter(sw, CultureInfo.InvariantCulture, false))
                    {
                        //persist into csv file
                        csv.WriteRecords(items);
                        // This uses the same steps as WriteCSVFile: flush, copy the bytes, and
                        // return a new stream over the copy, so the caller gets readable data
                        // after the writers are disposed.
                        sw.Flush();
                        var buffer = mStr.ToArray();
                        mStream = new MemoryStream(buffer);
                    }
                }
                return mStream;
            }
            catch (Exception E)
            {
                throw new Exception("Ocurrio un error al leer el archivo csv :" + E.Message);
            }
        }
    }


}
