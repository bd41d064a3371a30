/*
 * Loads reference data into the application database through three endpoints. Medicines come from
 * an SQL query run against the "semantikosConnection" source. Pharmacies come from a JSON feed at
 * the URL_FARMACIAS setting. Prices are generated at random for medicines already stored. Each
 * endpoint adds entities to the shared ApplicationDbContext and then saves. Any exception that
 * reaches an outer catch becomes a 400 response.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.DTOs.ImportacionDTOs;
using SistemaDeFarmaciasAPI.DTOS.BusquedaDTOs;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Models;
using SistemaDeFarmaciasAPI.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/importaciones")]
    [ApiController]
    public class ImportationsController : ControllerBase
    {
        private readonly ILogger<ImportationsController> _logger;
        private readonly IConfiguration _configuration;
        private readonly ApplicationDbContext _context;
        

        public ImportationsController(ApplicationDbContext context, ILogger<ImportationsController> logger, IConfiguration configuration) {
            _logger = logger;
            _configuration = configuration;
            _context = context;
        }

        [HttpGet("medicamentos")]
        public async Task<ActionResult> ImportarMedicamentos()
        {
            try
            {
                string connstr = _configuration.GetConnectionString("semantikosConnection");
                // Returns one row per concept in the filtered category. Estado is VALIDITY_UNTIL
                // as text, or 'Vigente' when it is null. Each parenthesised subquery is scalar: it
                // yields NULL when it finds no row, and Oracle fails the whole query if it finds
                // more than one. The relationship lookups take only rows whose VALIDITY_UNTIL is
                // null. Comercializado maps BOOLEAN_VALUE 1 to 'Si' and anything else to 'No'.
                string querySql = @"SELECT 
                                        C.CONCEPTID as ""ConceptID"",
                                        NVL(TO_CHAR(C.VALIDITY_UNTIL), 'Vigente') as ""Estado"",
                                        ( 
                                        SELECT 
                                        (D.DESCID) 
                                        FROM STK.STK_TAB_DESCRIPTION D
                                        WHERE D.ID_CONCEPT = C.ID AND ID_DESCRIPTION_TYPE IN (2) 
                                        ) as ""DescriptionID"",
                                        ( 
                                        SELECT 
                                        (D.TERM) 
                                        FROM STK.STK_TAB_DESCRIPTION D
                                        WHERE D.ID_CONCEPT = C.ID AND ID_DESCRIPTION_TYPE IN (2) 
                                        ) as ""Termino_Preferido"",
                                        ( 
                                        SELECT 
                                        CASE(T.BOOLEAN_VALUE) WHEN 1 THEN 'Si' ELSE 'No' END
                                        FROM STK.STK_TAB_RELATIONSHIP R
                                        INNER JOIN STK.STK_TAB_TARGET T ON R.ID_TARGET = T.ID AND R.ID_RELATIONSHIP_DEFINITION = 8 AND R.ID_SOURCE_CONCEPT = C.ID AND R.VALIDITY_UNTIL IS NULL
                                        ) as ""Comercializado"",
                                        (
                                        SELECT H.DESCRIPTION  
                                        FROM STK.STK_TAB_RELATIONSHIP R
                                        INNER JOIN STK.STK_TAB_TARGET T ON R.ID_TARGET = T.ID AND R.ID_RELATIONSHIP_DEFINITION = 82 AND R.ID_SOURCE_CONCEPT = C.ID AND R.VALIDITY_UNTIL IS NULL
                                        INNER JOIN STK.STK_TAB_HELPER_TABLE_ROW H ON T.ID_AUXILIARY = H.ID
                                        ) as ""Laboratorio_Comercial"",
                                        (
                                        SELECT H.DESCRIPTION  
                                        FROM STK.STK_TAB_RELATIONSHIP R
                                        INNER JOIN STK.STK_TAB_TARGET T ON R.ID_TARGET = T.ID AND R.ID_RELATIONSHIP_DEFINITION = 83 AND R.ID_SOURCE_CONCEPT = C.ID AND R.VALIDITY_UNTIL IS NULL
                                        INNER JOIN STK.STK_TAB_HELPER_TABLE_ROW H ON T.ID_AUXILIARY = H.ID
                                        ) as ""FFE""
                                    FROM STK.STK_TAB_CONCEPT C
                                    WHERE C.ID_CATEGORY IN (38)";


                // The connection string and SQL go together to SemantikosServices.GetMedicamentos,
                // whose records are added directly as EMedicamento entities.
                var medicamentoRecords = SemantikosServices.GetMedicamentos(connstr, querySql);

                foreach (var r in medicamentoRecords)
                {
                    _context.EMedicamento.Add(r);
                }


                // All records are inserted by a single SaveChangesAsync. If it throws, for example
                // on a duplicate key, the exception message is returned as a 400.
                await _context.SaveChangesAsync();
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpGet("farmacias")]
        public async Task<ActionResult> ImportarFarmacias()
        {
            try
            {
                var response = FarmaciaService.GetFarmacias(_configuration.GetValue<string>("URL_FARMACIAS"));
                var farmacias = JsonConvert.DeserializeObject<List<Farmacia>>(response);

                foreach (var farmacia in farmacias)
                {
                    // Entries with an empty latitude or longitude are skipped. This check sits
                    // outside the inner try, so a null coordinate throws here and ends the whole
                    // import with a 400 before anything is saved.
                    if (!farmacia.local_lat.Equals("") && !farmacia.local_lng.Equals(""))

                        try
                        {
                            var f = new EFarmacia
                            {
                                codigo = farmacia.local_id,
                                nombre = farmacia.local_nombre,
                                direccion = farmacia.local_direccion,
                                telefono = farmacia.local_telefono,
                                comuna = farmacia.comuna_nombre,
                                latitud = Convert.ToDouble(farmacia.local_lat.Replace("\u00A0", "").Replace("S", "").Replace("--", "-")),
                                longitud = Convert.ToDouble(farmacia.local_lng.Replace("\u00A0", "").Replace("W", "").Replace("--", "-"))
                            };

                            _context.EFarmacia.Add(f);
                        }
                        catch
                        {
                            // A coordinate that still cannot be parsed throws inside this try, so
                            // only that pharmacy is skipped and the rest of the feed goes on.
                            continue;
                        }
                }

                await _context.SaveChangesAsync();
                
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }


        [HttpPost("precios-dummy")]
        public async Task<ActionResult> ImportarPrecios([FromBody] ImportarPreciosDTO importarPreciosDTO)
        {
            try
            {
                foreach (BuscarUnionPcMcDTO unionPcMC in importarPreciosDTO.buscarUnionPcMcDTOs)
                {
                    // FindAsync looks the medicine up by key using ConceptID_PC. Pairs with no
                    // stored medicine are skipped without error.
                    if (await _context.EMedicamento.FindAsync(unionPcMC.ConceptID_PC) is EMedicamento medicamento)
                    {
                        Random random = new Random();
 
                        // Random.Next excludes its upper bound, so the price is a whole number
                        // from 5000 to 44999 and the stock runs from 1 to 999.
                        EPrecioFarmacia ePrecioFarmacia = new EPrecioFarmacia
                        {
                            cod_tfc = unionPcMC.ConceptID_PC,
                            cod_farmacia = importarPreciosDTO.farmaciaId,
                            precio = Convert.ToDecimal(random.Next(5000, 45000)),
                            stock_min = 1,
                            stock_max = 1000,
                            stock = random.Next(1, 1000)

                        };

                        _context.EPrecioFarmacia.Add(ePrecioFarmacia);

                        try
                        {
                            // Saving per entry lets a row that breaks a database constraint fail
                            // alone, without stopping the rest of the request.
                            await _context.SaveChangesAsync();
                        }
                        catch (Exception)
                        {
                            // Detaching drops the failed entity from the change tracker. If it
                            // stayed attached, every later SaveChangesAsync would send it again
                            // and fail too.
                            _context.Entry(ePrecioFarmacia).State = EntityState.Detached;
                            continue;
                        }
                    }
                }
                return Ok();
            }
            catch (Exception ex)
            {
                // Here the whole exception object is the 400 body, not only its message as in the
                // other endpoints.
                return BadRequest(ex);
            }
        }
    }
}
