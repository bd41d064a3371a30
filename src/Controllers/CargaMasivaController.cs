/*
 * Imports a spreadsheet of price and stock rows into one or more pharmacies in one request. After
 * a role check, it resolves the caller's Person and confirms every requested pharmacy code exists
 * before writing anything. For each pharmacy it parses the uploaded file again, then inserts or
 * updates each row's price record together with a history record, saving row by row so a failing
 * row is logged without stopping the rest. Each pharmacy then gets a load summary (Ecarga), one
 * item row per file row and records of the failed rows. The reply adds up failures and items over
 * all pharmacies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.DTOs.ImportacionDTOs;
using SistemaDeFarmaciasAPI.DTOs;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Services;
using SistemaDeFarmaciasAPI.Util;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class CargaMasivaController : ControllerBase
    {
        private readonly ILogger<CargaMasivaController> _logger;
        private readonly IConfiguration _configuration;
        private readonly ApplicationDbContext _context;
        private readonly DbContextOptions<ApplicationDbContext> _contextOptions;
        private IHostingEnvironment Environment;

        public CargaMasivaController(
            ILogger<CargaMasivaController> logger,
            IConfiguration configuration,
            ApplicationDbContext context,
            IHostingEnvironment _environment,
            DbContextOptions<ApplicationDbContext> contextOptions
            )
        {
            _logger = logger;
            _configuration = configuration;
            _context = context;
            _contextOptions = contextOptions;
            this.Environment = _environment;


        }

        [HttpPost("Finalizacion")]
        [Authorize(AuthenticationSchemes = "Bearer")]
        public async Task<IActionResult> UploadXLSXFile([FromForm] ImportacionMasivaDTO importacionMasivaDTO, CancellationToken ct)
        {
            // The role is read before the try block, so an exception here is not caught by this
            // method's catch; callers without an admin role get 400, not 403.
            var role = AuthenticationServices.GetRole(HttpContext.User.Identity as System.Security.Claims.ClaimsIdentity);
            if (role == Constants.ROLE_SUPER_ADMIN || role == Constants.ROLE_LOCAL_ADMIN)
            {
                // These two lists are reused across pharmacies and cleared at the start of each
                // one, while the counters and resp text keep adding up over all pharmacies.
                List<ImportacionFinalizacionDTO> importacionFinalizacionDTOs = new();
                List<ECargaItems> eCargaItems = new();
                string resp = "";
                int acumulacionErrores = 0;
                int acumulacionItems = 0;
                try
                {
                    var uid = AuthenticationServices.GetUID(HttpContext.User.Identity as System.Security.Claims.ClaimsIdentity);

                    var person = await _context.Person.Where(s => s.userId == uid).FirstOrDefaultAsync();

                    if (person == null)
                    {
                        return NotFound(new { success = false, message = "Usario no encontrado" });
                    }

                    // The split does no trimming, so "F1, F2" yields " F2" with a leading space,
                    // which fails the existence check below and ends the request with 404.
                    var cod_farmacias = importacionMasivaDTO.cod_farmacia.Split(",");
                    // Every code is checked before any pharmacy is processed, so one unknown code
                    // rejects the whole request with nothing written; the nested Any runs one
                    // existence query per code.
                    if (cod_farmacias.Any(c => !_context.EFarmacia.Any(f => f.codigo == c)))
                    {
                        return NotFound(new { success = false, message = "Farmacia no encotrada" });
                    }
                    foreach (var importacion_cod_farmacia in cod_farmacias)
                    {
                        int successItems = 0;
                        int wrongItems = 0;
                        // Clearing here keeps each pharmacy's Ecarga linked only to its own items
                        // and failures.
                        importacionFinalizacionDTOs.Clear();
                        eCargaItems.Clear();

                        var farmacia = await _context.EFarmacia.FirstOrDefaultAsync(f => f.codigo == importacion_cod_farmacia);
                        if (farmacia == null)
                        {
                            return NotFound(new { success = false, message = "Farmacia no encotrada" });
                        }

                        // Validation runs again for every pharmacy on the same DTO; an exception
                        // from it ends the request through the outer catch.
                        CargaMasivaService.validate(importacionMasivaDTO);

                        // OpenReadStream is called once per pharmacy, so the same file is parsed
                        // once for each code in the list.
                        List<PrecioFarmaciaDTO> precioFarmaciasDTO = CargaMasivaService.ReadCSVFile(importacionMasivaDTO.file.OpenReadStream());

                        foreach (PrecioFarmaciaDTO item in precioFarmaciasDTO)
                        {

                            // One timestamp per row is shared by the price record and its history
                            // record, so the two match exactly.
                            DateTime now = DateTime.UtcNow;

                            // The price row is looked up by medicine code and pharmacy code; no
                            // row leads to the insert branch, an existing row to the update
                            // branch.
                            var precio_farmacia = await _context.EPrecioFarmacia.FirstOrDefaultAsync(p => p.cod_tfc == item.CodigoTFC && p.cod_farmacia == importacion_cod_farmacia);
                            if (precio_farmacia == null)
                            {

                                // compruebo que exista el medicamento en nuestra BD
                                var medicamento = await _context.EMedicamento.FirstOrDefaultAsync(m => m.cod_tfc == item.CodigoTFC);

                                // A row is only inserted when its medicine code exists in
                                // EMedicamento; otherwise it is logged as a failure in the else
                                // branch below.
                                if (medicamento != null)
                                {
                                    // The Convert calls in this initializer sit outside the inner
                                    // try, so a value that fails conversion reaches the outer
                                    // catch and ends the whole request with 400, after earlier
                                    // rows and pharmacies were already saved.
                                    precio_farmacia = new EPrecioFarmacia
                                    {
                                        cod_tfc = item.CodigoTFC,
                                        cod_farmacia = importacion_cod_farmacia,

                                        precio = Convert.ToDecimal(item.NuevoPrecio),
                                        stock = Convert.ToInt32(item.StockActual),
                                        codigo_interno_farmacia = item.CodigoInterno,
                                        codigo_barra_framacia = item.CodigoBarra,
                                        descripcion_interna_farmacia = item.DescripcionInterna,
                                        fecha_actualizacion = now
                                    };
                                    // AddAsync only starts tracking the new row; nothing reaches
                                    // the database until the SaveChangesAsync inside the try.
                                    await _context.EPrecioFarmacia.AddAsync(precio_farmacia);
                                    try
                                    {
                                        var hp = new EHistorialPrecio
                                        {
                                            personId = person.Id,
                                            cod_tfc = item.CodigoTFC,
                                            cod_gtin = item.CodigoBarra,
                                            cod_farmacia = importacion_cod_farmacia,
                                            stock = Convert.ToInt32(item.StockActual),
                                            precio = Convert.ToDecimal(item.NuevoPrecio),
                                            fecha_actualizacion = now
                                        };
                                        _context.EHistorialPrecio.Add(hp);
                                        // This save writes the new price row and its history row
                                        // together, so successItems only counts rows whose writes
                                        // both went through.
                                        await _context.SaveChangesAsync();
                                        // EcargaId is left unset here; it is filled in once the
                                        // Ecarga summary has been saved and has its Id.
                                        ECargaItems ci = new ECargaItems
                                        {
                                            codigo_tfc = item.CodigoTFC,
                                            codigo_interno = item.CodigoInterno,
                                            nuevo_precio = item.NuevoPrecio,
                                            stock_actual = item.StockActual,
                                            codigo_barra = item.CodigoBarra,
                                            descripcion_interna = item.DescripcionInterna,
                                        };
                                        eCargaItems.Add(ci);
                                        successItems++;
                                    }
                                    catch (Exception e)
                                    {
                                        // Clearing the tracker drops the failed price and history
                                        // entities so the next SaveChangesAsync does not try to
                                        // write them again.
                                        _context.ChangeTracker.Clear();
                                        ImportacionFinalizacionDTO ifdto = new ImportacionFinalizacionDTO
                                        {
                                            success = false,
                                            errorMessage = e.Message,
                                            precioFarmaciaDTO = item
                                        };
                                        // Failed rows also get an item record, so eCargaItems ends
                                        // with one entry per file row while
                                        // importacionFinalizacionDTOs holds only the failures.
                                        ECargaItems ci = new ECargaItems
                                        {
                                            codigo_tfc = item.CodigoTFC,
                                            codigo_interno = item.CodigoInterno,
                                            nuevo_precio = item.NuevoPrecio,
                                            stock_actual = item.StockActual,
                                            codigo_barra = item.CodigoBarra,
                                            descripcion_interna = item.DescripcionInterna,
                                        };

                                        eCargaItems.Add(ci);
                                        importacionFinalizacionDTOs.Add(ifdto);
                                        wrongItems++;
                                    }

                                }
                                else
                                {
                                    // A row whose medicine code is unknown writes nothing and is
                                    // recorded as a failure with a fixed message.
                                    ImportacionFinalizacionDTO ifdto = new ImportacionFinalizacionDTO
                                    {
                                        success = false,
                                        errorMessage = "Medicamento no encontrado",
                                        precioFarmaciaDTO = item
                                    };
                                    ECargaItems ci = new ECargaItems
                                    {
                                        codigo_tfc = item.CodigoTFC,
                                        codigo_interno = item.CodigoInterno,
                                        nuevo_precio = item.NuevoPrecio,
                                        stock_actual = item.StockActual,
                                        codigo_barra = item.CodigoBarra,
                                        descripcion_interna = item.DescripcionInterna,
                                    };
                                    eCargaItems.Add(ci);
                                    importacionFinalizacionDTOs.Add(ifdto);
                                    wrongItems++;
                                }
                            }
                            else
                            {
                                // In the update branch the Convert calls also run before the try,
                                // so a conversion failure here likewise aborts the whole request.
                                precio_farmacia.precio = Convert.ToDecimal(item.NuevoPrecio);
                                precio_farmacia.stock = Convert.ToInt32(item.StockActual);
                                precio_farmacia.codigo_barra_framacia = item.CodigoBarra;
                                precio_farmacia.codigo_interno_farmacia = item.CodigoInterno;
                                precio_farmacia.descripcion_interna_farmacia = item.DescripcionInterna;
                                precio_farmacia.fecha_actualizacion = now;

                                // Setting the state to Modified marks every property for update,
                                // not only the ones assigned above.
                                _context.Entry(precio_farmacia).State = EntityState.Modified;
                                try
                                {
                                    var hp = new EHistorialPrecio
                                    {
                                        personId = person.Id,
                                        cod_tfc = item.CodigoTFC,
                                        cod_gtin = item.CodigoBarra,
                                        cod_farmacia = importacion_cod_farmacia,
                                        stock = Convert.ToInt32(item.StockActual),
                                        precio = Convert.ToDecimal(item.NuevoPrecio),
                                        fecha_actualizacion = now
                                    };
                                    _context.EHistorialPrecio.Add(hp);
                                    await _context.SaveChangesAsync();
                                    ECargaItems ci = new ECargaItems
                                    {
                                        codigo_tfc = item.CodigoTFC,
                                        codigo_interno = item.CodigoInterno,
                                        nuevo_precio = item.NuevoPrecio,
                                        stock_actual = item.StockActual,
                                        codigo_barra = item.CodigoBarra,
                                        descripcion_interna = item.DescripcionInterna,
                                    };
                                    eCargaItems.Add(ci);
                                    successItems++;
                                }
                                catch (Exception e)
                                {
                                    // As in the insert branch, clearing the tracker drops the
                                    // failed update and its history row so later saves do not
                                    // write them again.
                                    _context.ChangeTracker.Clear();
                                    ImportacionFinalizacionDTO ifdto = new ImportacionFinalizacionDTO
                                    {
                                        success = false,
                                        errorMessage = e.Message,
                                        precioFarmaciaDTO = item
                                    };

                                    ECargaItems ci = new ECargaItems
                                    {
                                        codigo_tfc = item.CodigoTFC,
                                        codigo_interno = item.CodigoInterno,
                                        nuevo_precio = item.NuevoPrecio,
                                        stock_actual = item.StockActual,
                                        codigo_barra = item.CodigoBarra,
                                        descripcion_interna = item.DescripcionInterna,
                                    };
                                    eCargaItems.Add(ci);
                                    importacionFinalizacionDTOs.Add(ifdto);
                                    wrongItems++;
                                }
                            }
                        }

                        // The summary takes the parsed row count as its total, with the success
                        // and failure counts gathered in the loop above.
                        var eCarga = CargaMasivaService.GenerateCargaMasiva(farmacia, precioFarmaciasDTO.Count, successItems, wrongItems, person);
                        await _context.Ecarga.AddAsync(eCarga);
                        // The summary is saved first so the database assigns eCarga.Id before the
                        // item rows point to it.
                        await _context.SaveChangesAsync();
                        eCargaItems.ForEach(ci => ci.EcargaId = eCarga.Id);

                        await _context.ECargaItems.AddRangeAsync(eCargaItems);

                        // The failed rows are handed to the service with the shared context; the
                        // save that follows writes them along with the item rows.
                        CargaMasivaService.SaveRegistrosFallidos(eCarga.Id, importacionFinalizacionDTOs, _context);

                        await _context.SaveChangesAsync();
                        // The item count is added to the totals, not the success count; with 10
                        // rows and 2 failures, 2 goes to the error total and 10 to the item total.
                        acumulacionErrores += importacionFinalizacionDTOs.Count;
                        acumulacionItems += eCargaItems.Count;
                        // Builds one summary line per pharmacy as "-code (successes/items)"; for
                        // code F1 with 8 of 10 rows saved this adds "-F1 (8/10)" and a newline.
                        resp += '-' + importacion_cod_farmacia + " (" + successItems + '/' + eCargaItems.Count + ")\n";
                    }
                    // errorMessage carries the summed failure count rather than a text message;
                    // total is the summed item count.
                    return Ok(new { errorMessage = acumulacionErrores, total = acumulacionItems, message = resp });
                }
                catch (Exception e)
                {
                    // Saves already made for earlier rows and pharmacies are not rolled back when
                    // this catch returns 400.
                    _logger.LogError(e.Message);
                    return BadRequest(e.Message);
                }
            }
            else
            {
                _logger.LogError("No posee los permisos necesarios.");
                return BadRequest("No posee los permisos necesarios.");
            }


        }

        private static bool Validate<T>(T obj, out ICollection<System.ComponentModel.DataAnnotations.ValidationResult> results)
        {
            results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // Passing true checks every property's validation attributes, not only Required; any
            // failures are collected in results and the method returns false.
            return System.ComponentModel.DataAnnotations.Validator.TryValidateObject(obj
               , new System.ComponentModel.DataAnnotations.ValidationContext(obj), results, true);

        }
    } // end class
}
