/*
 * Serves HTTP GET endpoints over load records (Ecarga rows joined to the Person who created them):
 * a filtered list, one record's details, its failed items as JSON, and CSV downloads of its failed
 * or loaded items. Each action reads the caller's role and user id from the Bearer token claims
 * through AuthenticationServices. A super admin sees every record, a local admin only records
 * whose Person carries the caller's userId, and any other role gets a 400 response. The per-id
 * actions share that rule through PuedeVerCarga and check it before reading any data. The CSV
 * actions copy entity rows into DTOs and pass them to CargaMasivaService, which builds the stream
 * returned as a file.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.DTOs;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Services;
using SistemaDeFarmaciasAPI.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SistemaDeFarmaciasAPI.Controllers
{
    /// <summary>
    /// Every action below sits under api/cargas-masivas and has its own Bearer authorization
    /// attribute, so a request without a valid token is rejected before any action body runs.
    /// </summary>
    [Route("api/cargas-masivas")]
    [ApiController]
    public class FileController : ControllerBase
    {
        private readonly ILogger<FileController> _logger;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Every query in the actions below runs through this context, using the Ecarga, Person,
        /// ECargaItems and ECargaItemFallido sets.
        /// </summary>
        private readonly ApplicationDbContext _context;
        private IHostingEnvironment Environment;

        /// <summary>
        /// The dependencies are supplied by dependency injection and only stored here.
        /// </summary>
        public FileController(
            ILogger<FileController> logger,
            IConfiguration configuration,
            ApplicationDbContext context, IHostingEnvironment _environment)
        {
            _logger = logger;
            _configuration = configuration;
            _context = context;
            Environment = _environment;
        }

        /// <summary>
        /// Lists load records for the caller's role, narrowed by optional query-string filters:
        /// estado_carga, a name fragment in usuario, and three dates. usuario defaults to an empty
        /// string, and Contains with an empty string is true, so leaving it out keeps every row.
        /// </summary>
        [HttpGet]
        [Authorize(AuthenticationSchemes = "Bearer")]
        public async Task<ActionResult> FindAll(string estado_carga, DateTime fecha_creacion, DateTime fecha_carga_inicio, DateTime fecha_carga_fin, string usuario = "")
        {
            // Role and uid are read once from the current claims identity and drive every branch
            // below: the role picks the branch, and uid is used only by the local admin branch.
            string rol = AuthenticationServices.GetRole(HttpContext.User.Identity as ClaimsIdentity);
            var uid = AuthenticationServices.GetUID(HttpContext.User.Identity as ClaimsIdentity);
            // A super admin gets no ownership filter, a local admin is limited to records created
            // by their own user, and any other role string falls through to the final else.
            if (rol == Constants.ROLE_SUPER_ADMIN)
            {
                // Sin estado de carga: no se filtra por estado
                if (estado_carga == null || estado_carga == string.Empty)
                {
                    // Una fecha sin valor (año 1) no filtra
                    var listCargas = (from carga in _context.Ecarga
                                      join p in _context.Person on carga.personId equals p.Id
                                      select new
                                      {
                                          // The projection carries nombre and apellido for the
                                          // usuario filter and userId for the local admin filter.
                                          // The name filter joins name and last name with one
                                          // space, so a usuario of "a s" matches a first name
                                          // ending in "a" followed by a last name starting with
                                          // "s". Each date filter compares only day, month and
                                          // year, so the time of day in a parameter is ignored.
                                          // When a date parameter has year 1, the DateTime default
                                          // when it is omitted, each comparison becomes a value
                                          // equal to itself and the filter keeps every row.
                                          carga.Id,
                                          carga.nombre_archivo,
                                          carga.fecha_carga_inicio,
                                          carga.fecha_carga_fin,
                                          carga.total_registros,
                                          carga.total_registros_correctos,
                                          carga.total_registros_erroneos,
                                          carga.estado_carga,
                                          carga.observaciones_carga,
                                          carga.cod_farmacia,
                                          carga.rut_farmacia_carga,
                                          carga.tipo_accion,
                                          carga.fecha_creacion,
                                          carga.personId,
                                          nombre = p.name,
                                          apellido = p.lastName,
                                          p.userId
                                      }).Where(x => (x.nombre + " " + x.apellido).Contains(usuario))
                                      .Where(x => x.fecha_creacion.Day == (fecha_creacion.Year != 1 ? fecha_creacion.Day : x.fecha_creacion.Day) && x.fecha_creacion.Month == (fecha_creacion.Year != 1 ? fecha_creacion.Month : x.fecha_creacion.Month) && x.fecha_creacion.Year == (fecha_creacion.Year != 1 ? fecha_creacion.Year : x.fecha_creacion.Year))
                                      .Where(x => x.fecha_carga_inicio.Day == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Day : x.fecha_carga_inicio.Day) && x.fecha_carga_inicio.Month == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Month : x.fecha_carga_inicio.Month) && x.fecha_carga_inicio.Year == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Year : x.fecha_carga_inicio.Year))
                                      .Where(x => x.fecha_carga_fin.Day == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Day : x.fecha_carga_fin.Day) && x.fecha_carga_fin.Month == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Month : x.fecha_carga_fin.Month) && x.fecha_carga_fin.Year == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Year : x.fecha_carga_fin.Year)).ToList();

                    // The joined rows are rebuilt into a second list so the response has a
                    // different shape from the query projection.
                    List<object> newList = new List<object>();
                    foreach (var carga in listCargas)
                    {
                        // One extra Person query runs for each record returned. The inner join
                        // above already required a Person with this Id, and this lookup supplies
                        // the name fields for the response.
                        var person = _context.Person.FirstOrDefault(p => p.Id == carga.personId);
                        // Response shape used by all four list branches: the load fields plus name
                        // and lastName under those property names. The nombre, apellido and userId
                        // from the query projection are not included.
                        var obj = new
                        { carga.Id, carga.nombre_archivo, carga.fecha_carga_inicio, carga.fecha_carga_fin, carga.total_registros, carga.total_registros_correctos, carga.total_registros_erroneos, carga.estado_carga, carga.observaciones_carga, carga.cod_farmacia, carga.rut_farmacia_carga, carga.tipo_accion, carga.fecha_creacion, carga.personId, person.name, person.lastName };
                        newList.Add(obj);
                    }
                    // When nothing matches, this returns 200 with an empty JSON array.
                    return Ok(newList);
                }

                // Reached only when estado_carga has text. It adds an exact equality filter on the
                // state; the name and date filters work as in the branch above.
                var listadoCargasEstado = (from carga in _context.Ecarga
                                           join p in _context.Person on carga.personId equals p.Id
                                           select new
                                           {
                                               carga.Id,
                                               carga.nombre_archivo,
                                               carga.fecha_carga_inicio,
                                               carga.fecha_carga_fin,
                                               carga.total_registros,
                                               carga.total_registros_correctos,
                                               carga.total_registros_erroneos,
                                               carga.estado_carga,
                                               carga.observaciones_carga,
                                               carga.cod_farmacia,
                                               carga.rut_farmacia_carga,
                                               carga.tipo_accion,
                                               carga.fecha_creacion,
                                               carga.personId,
                                               nombre = p.name,
                                               apellido = p.lastName,
                                               p.userId
                                           }).Where(e => e.estado_carga == estado_carga)
                                           .Where(x => (x.nombre + " " + x.apellido).Contains(usuario))
                                           .Where(x => x.fecha_creacion.Day == (fecha_creacion.Year != 1 ? fecha_creacion.Day : x.fecha_creacion.Day) && x.fecha_creacion.Month == (fecha_creacion.Year != 1 ? fecha_creacion.Month : x.fecha_creacion.Month) && x.fecha_creacion.Year == (fecha_creacion.Year != 1 ? fecha_creacion.Year : x.fecha_creacion.Year))
                                           .Where(x => x.fecha_carga_inicio.Day == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Day : x.fecha_carga_inicio.Day) && x.fecha_carga_inicio.Month == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Month : x.fecha_carga_inicio.Month) && x.fecha_carga_inicio.Year == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Year : x.fecha_carga_inicio.Year))
                                           .Where(x => x.fecha_carga_fin.Day == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Day : x.fecha_carga_fin.Day) && x.fecha_carga_fin.Month == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Month : x.fecha_carga_fin.Month) && x.fecha_carga_fin.Year == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Year : x.fecha_carga_fin.Year)).ToList();

                // Same reshaping and per-row Person lookup as the list without a state filter.
                List<object> newListEstado = new List<object>();
                foreach (var carga in listadoCargasEstado)
                {
                    var person = _context.Person.FirstOrDefault(p => p.Id == carga.personId);
                    var obj = new
                    { carga.Id, carga.nombre_archivo, carga.fecha_carga_inicio, carga.fecha_carga_fin, carga.total_registros, carga.total_registros_correctos, carga.total_registros_erroneos, carga.estado_carga, carga.observaciones_carga, carga.cod_farmacia, carga.rut_farmacia_carga, carga.tipo_accion, carga.fecha_creacion, carga.personId, person.name, person.lastName };
                    newListEstado.Add(obj);
                }
                return Ok(newListEstado);
            }
            else if (rol == Constants.ROLE_LOCAL_ADMIN)
            {
                // Sin estado de carga: no se filtra por estado
                if (estado_carga == null || estado_carga == string.Empty)
                {
                    // Una fecha sin valor (año 1) no filtra
                    var listCargas = (from carga in _context.Ecarga
                                      join p in _context.Person on carga.personId equals p.Id
                                      select new
                                      {
                                          // Same projection as the super admin branch. The extra
                                          // userId == uid filter keeps only records whose creating
                                          // Person belongs to the caller, the same ownership rule
                                          // PuedeVerCarga applies to a single id.
                                          carga.Id,
                                          carga.nombre_archivo,
                                          carga.fecha_carga_inicio,
                                          carga.fecha_carga_fin,
                                          carga.total_registros,
                                          carga.total_registros_correctos,
                                          carga.total_registros_erroneos,
                                          carga.estado_carga,
                                          carga.observaciones_carga,
                                          carga.cod_farmacia,
                                          carga.rut_farmacia_carga,
                                          carga.tipo_accion,
                                          carga.fecha_creacion,
                                          carga.personId,
                                          nombre = p.name,
                                          apellido = p.lastName,
                                          p.userId
                                      }).Where(c => c.userId == uid)
                                      .Where(x => (x.nombre + " " + x.apellido).Contains(usuario))
                                      .Where(x => x.fecha_creacion.Day == (fecha_creacion.Year != 1 ? fecha_creacion.Day : x.fecha_creacion.Day) && x.fecha_creacion.Month == (fecha_creacion.Year != 1 ? fecha_creacion.Month : x.fecha_creacion.Month) && x.fecha_creacion.Year == (fecha_creacion.Year != 1 ? fecha_creacion.Year : x.fecha_creacion.Year))
                                      .Where(x => x.fecha_carga_inicio.Day == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Day : x.fecha_carga_inicio.Day) && x.fecha_carga_inicio.Month == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Month : x.fecha_carga_inicio.Month) && x.fecha_carga_inicio.Year == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Year : x.fecha_carga_inicio.Year))
                                      .Where(x => x.fecha_carga_fin.Day == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Day : x.fecha_carga_fin.Day) && x.fecha_carga_fin.Month == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Month : x.fecha_carga_fin.Month) && x.fecha_carga_fin.Year == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Year : x.fecha_carga_fin.Year)).ToList();

                    // Same reshaping as the super admin branch. The variable named dates holds the
                    // full response object, not only dates.
                    List<object> newList = new List<object>();
                    foreach (var carga in listCargas)
                    {
                        var person = _context.Person.FirstOrDefault(p => p.Id == carga.personId);
                        var dates = new
                        { carga.Id, carga.nombre_archivo, carga.fecha_carga_inicio, carga.fecha_carga_fin, carga.total_registros, carga.total_registros_correctos, carga.total_registros_erroneos, carga.estado_carga, carga.observaciones_carga, carga.cod_farmacia, carga.rut_farmacia_carga, carga.tipo_accion, carga.fecha_creacion, carga.personId, person.name, person.lastName };
                        newList.Add(dates);
                    }
                    return Ok(newList);
                }

                // Both the exact state filter and the ownership filter apply here, followed by the
                // same name and date filters.
                var listadoCargasEstado = (from carga in _context.Ecarga
                                           join p in _context.Person on carga.personId equals p.Id
                                           select new
                                           {
                                               carga.Id,
                                               carga.nombre_archivo,
                                               carga.fecha_carga_inicio,
                                               carga.fecha_carga_fin,
                                               carga.total_registros,
                                               carga.total_registros_correctos,
                                               carga.total_registros_erroneos,
                                               carga.estado_carga,
                                               carga.observaciones_carga,
                                               carga.cod_farmacia,
                                               carga.rut_farmacia_carga,
                                               carga.tipo_accion,
                                               carga.fecha_creacion,
                                               carga.personId,
                                               nombre = p.name,
                                               apellido = p.lastName,
                                               p.userId
                                           }).Where(e => e.estado_carga == estado_carga)
                                           .Where(c => c.userId == uid)
                                           .Where(x => (x.nombre + " " + x.apellido).Contains(usuario))
                                           .Where(x => x.fecha_creacion.Day == (fecha_creacion.Year != 1 ? fecha_creacion.Day : x.fecha_creacion.Day) && x.fecha_creacion.Month == (fecha_creacion.Year != 1 ? fecha_creacion.Month : x.fecha_creacion.Month) && x.fecha_creacion.Year == (fecha_creacion.Year != 1 ? fecha_creacion.Year : x.fecha_creacion.Year))
                                           .Where(x => x.fecha_carga_inicio.Day == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Day : x.fecha_carga_inicio.Day) && x.fecha_carga_inicio.Month == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Month : x.fecha_carga_inicio.Month) && x.fecha_carga_inicio.Year == (fecha_carga_inicio.Year != 1 ? fecha_carga_inicio.Year : x.fecha_carga_inicio.Year))
                                           .Where(x => x.fecha_carga_fin.Day == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Day : x.fecha_carga_fin.Day) && x.fecha_carga_fin.Month == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Month : x.fecha_carga_fin.Month) && x.fecha_carga_fin.Year == (fecha_carga_fin.Year != 1 ? fecha_carga_fin.Year : x.fecha_carga_fin.Year)).ToList();

                // Same reshaping and per-row Person lookup as the other list branches.
                List<object> newListEstado = new List<object>();
                foreach (var carga in listadoCargasEstado)
                {
                    var person = _context.Person.FirstOrDefault(p => p.Id == carga.personId);
                    var dates = new
                    { carga.Id, carga.nombre_archivo, carga.fecha_carga_inicio, carga.fecha_carga_fin, carga.total_registros, carga.total_registros_correctos, carga.total_registros_erroneos, carga.estado_carga, carga.observaciones_carga, carga.cod_farmacia, carga.rut_farmacia_carga, carga.tipo_accion, carga.fecha_creacion, carga.personId, person.name, person.lastName };
                    newListEstado.Add(dates);
                }
                return Ok(newListEstado);
            }
            else
            {
                // Any role other than the two admin roles is logged and answered with 400, using
                // the same message as the per-id actions.
                _logger.LogError("No posee los permisos necesarios.");
                return BadRequest("No posee los permisos necesarios.");
            }
        }

        /// <summary>
        /// Returns one record after the ownership check. Unlike the list, this shape keeps nombre,
        /// apellido and userId. When no record has this id, FirstOrDefault yields null and that
        /// null is what Ok wraps.
        /// </summary>
        [HttpGet("{id}")]
        [Authorize(AuthenticationSchemes = "Bearer")]
        public async Task<ActionResult> DetalleCarga(int id)
        {
            // The check runs before any record data is queried, so a denied caller never triggers
            // the detail query.
            if (!PuedeVerCarga(id))
            {
                return BadRequest("No posee los permisos necesarios.");
            }
            var carga = (from c in _context.Ecarga join p in _context.Person on c.personId equals p.Id select new { c.Id, c.nombre_archivo, c.fecha_carga_inicio, c.fecha_carga_fin, c.total_registros, c.total_registros_correctos, c.total_registros_erroneos, c.estado_carga, c.observaciones_carga, c.cod_farmacia, c.rut_farmacia_carga, c.tipo_accion, c.fecha_creacion, c.personId, nombre = p.name, apellido = p.lastName, p.userId }).FirstOrDefault(p => p.Id == id);
            return Ok(carga);
        }

        /// <summary>
        /// Returns the failed-item entities of one record as JSON. An id with no failed items
        /// yields an empty list. The List converts implicitly to the ActionResult return type.
        /// </summary>
        [HttpGet("{id}/errores")]
        [Authorize(AuthenticationSchemes = "Bearer")]
        public async Task<ActionResult<List<ECargaItemFallido>>> RegistrosError(int id)
        {
            if (!PuedeVerCarga(id))
            {
                return BadRequest("No posee los permisos necesarios.");
            }
            // Only rows whose EcargaId matches are taken. The query runs when ToList is called on
            // the return line.
            var carga = _context.ECargaItemFallido.Where(r => r.EcargaId == id);
            return carga.ToList();
        }

        /// <summary>
        /// Builds a CSV of one record's failed items after the same ownership check used by the
        /// other per-id actions.
        /// </summary>
        [HttpGet("{id}/errores/download")]
        [Authorize(AuthenticationSchemes = "Bearer")]
        public ActionResult DownloadErros(int id)
        {
            if (!PuedeVerCarga(id))
            {
                return BadRequest("No posee los permisos necesarios.");
            }
            // Both lists start empty. The first is replaced by the query result, and the second
            // collects one DTO per failed item in query order.
            List<ECargaItemFallido> cargaItemsFallidos = new List<ECargaItemFallido>();
            List<CargaItemFallidoDTO> itemsDTOs = new List<CargaItemFallidoDTO>();
            var carga = _context.ECargaItemFallido.Where(r => r.EcargaId == id);
            cargaItemsFallidos = carga.ToList();
            cargaItemsFallidos.ForEach(i =>
            {
                // Only the fields copied here reach the CSV. desc_error carries each row's error
                // text, and EcargaId is not exported because the file name already identifies the
                // record.
                var dto = new CargaItemFallidoDTO
                {
                    Id = i.Id,
                    codigo_tfc = i.codigo_tfc,
                    codigo_interno = i.codigo_interno,
                    nuevo_precio = i.nuevo_precio,
                    stock_actual = i.stock_actual,
                    codigo_barra = i.codigo_barra,
                    descripcion_interna = i.descripcion_interna,
                    desc_error = i.desc_error
                };
                itemsDTOs.Add(dto);
            });


            // CargaMasivaService.WriteCSVFile turns the DTOs into a stream that FileStreamResult
            // sends as text/csv. For id 42 the download is named CargaMasivaErrores-42.csv.
            var memoryStream = CargaMasivaService.WriteCSVFile(itemsDTOs);
            return new FileStreamResult(memoryStream, "text/csv")
            {
                FileDownloadName = "CargaMasivaErrores-" + id + ".csv"
            };
        }

        /// <summary>
        /// Same flow as the failed-item download, but for the items loaded into the record, using
        /// the ECargaItems set and a DTO with no Id or desc_error.
        /// </summary>
        [HttpGet("{id}/download")]
        [Authorize(AuthenticationSchemes = "Bearer")]
        public ActionResult DownloadFile(int id)
        {
            if (!PuedeVerCarga(id))
            {
                return BadRequest("No posee los permisos necesarios.");
            }
            // Both lists start empty. The first is replaced by the query result, and the second
            // collects one DTO per loaded item.
            List<ECargaItems> cargaItems = new List<ECargaItems>();
            List<CargaItemsDTO> itemsDTOs = new List<CargaItemsDTO>();
            var carga = _context.ECargaItems.Where(ci => ci.EcargaId == id);
            cargaItems = carga.ToList();
            cargaItems.ForEach(i =>
            {
                // The six product fields copied here are the only columns passed to the CSV writer
                // for this download.
                var dto = new CargaItemsDTO
                {
                    codigo_tfc = i.codigo_tfc,
                    codigo_interno = i.codigo_interno,
                    nuevo_precio = i.nuevo_precio,
                    stock_actual = i.stock_actual,
                    codigo_barra = i.codigo_barra,
                    descripcion_interna = i.descripcion_interna
                };
                itemsDTOs.Add(dto);
            });


            // This uses WriteCSVFileCarga rather than WriteCSVFile, since each writer takes its
            // own DTO type. For id 42 the download is named CargaMasiva-42.csv.
            var memoryStream = CargaMasivaService.WriteCSVFileCarga(itemsDTOs);
            return new FileStreamResult(memoryStream, "text/csv")
            {
                FileDownloadName = "CargaMasiva-" + id + ".csv"
            };
        }

        // Como en el listado: SuperAdmin ve todas las cargas y LocalAdmin solo las suyas.
        private bool PuedeVerCarga(int id)
        {
            // Role and uid are read again from the claims so the check depends only on the current
            // request, not on state left by another action.
            string rol = AuthenticationServices.GetRole(HttpContext.User.Identity as ClaimsIdentity);
            var uid = AuthenticationServices.GetUID(HttpContext.User.Identity as ClaimsIdentity);
            // A super admin short-circuits the expression, so no query runs. For a local admin,
            // one query fetches the userId of the Person who created record id through the same
            // join the list uses, and access is granted only when it equals uid. Any other role
            // returns false, and each caller then answers 400.
            return rol == Constants.ROLE_SUPER_ADMIN || (rol == Constants.ROLE_LOCAL_ADMIN && (from c in _context.Ecarga join p in _context.Person on c.personId equals p.Id where c.Id == id select p.userId).FirstOrDefault() == uid);
        }
    }
}
