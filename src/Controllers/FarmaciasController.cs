/*
 * Exposes pharmacy listings over HTTP under api/farmacias. Most actions fetch a JSON list from a
 * URL held in configuration through FarmaciaService.GetFarmacias, deserialize it into Farmacia
 * objects and return it, either whole or filtered by distance from the caller's coordinates. One
 * action reads the EFarmacia table through the injected database context instead. Every action
 * catches any exception, logs its message and answers 400 with that message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Models;
using SistemaDeFarmaciasAPI.Services;
using SistemaDeFarmaciasAPI.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/farmacias")]
    [ApiController]
    public class FarmaciasController : ControllerBase
    {
        public readonly ILogger<FarmaciasController> _logger;
        private readonly ApplicationDbContext _context;

        /// <summary>
        /// Configuration supplies the source URLs, the context serves the database-backed action
        /// and the logger records caught errors.
        /// </summary>
        public FarmaciasController(IConfiguration configuration, ApplicationDbContext context, ILogger<FarmaciasController> logger)
        {
            Configuration = configuration;
            _context = context;
            _logger = logger;
        }

        public IConfiguration Configuration { get; }

        /// <summary>
        /// Returns the full list from URL_FARMACIAS with no filtering; the query string is not
        /// read.
        /// </summary>
        [HttpGet]
        public ActionResult<IEnumerable<Farmacia>> Farmacias()
        {
            try
            {
                string response = FarmaciaService.GetFarmacias(Configuration.GetValue<string>("URL_FARMACIAS"));

                List<Farmacia> farmacias = JsonConvert.DeserializeObject<List<Farmacia>>(response);

                return Ok(farmacias);
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace, and the same text goes back to
                // the client as a 400 body.
                _logger.LogError(ex.Message);
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Reads every row of EFarmacia at once through ToList, so the whole table is loaded before
        /// projecting.
        /// </summary>
        [HttpGet("todas")]
        public ActionResult<List<EFarmacia>> FarmaciaBD()
        {
            try
            {
                var respuesta = _context.EFarmacia.ToList();
                // Each row is projected to an anonymous object with only codigo, nombre and
                // direccion, so no other column of EFarmacia reaches the response.
                var farmacias = new List<dynamic>();

                foreach (var item in respuesta)
                {
                    farmacias.Add(new
                    {
                        codigo = item.codigo,
                        nombre = item.nombre,
                        direccion = item.direccion
                    });
                }
                return Ok(farmacias);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Keeps only pharmacies whose distance from lat/lon, as computed by
        /// Calculations.DistanceCalculation, is at most radius.
        /// </summary>
        [HttpGet("cercanas")]
        public ActionResult<IEnumerable<Farmacia>> FarmaciasCercanas([FromQuery] Geolocalizacion geolocalizacion)
        {
            try
            {
                string response = FarmaciaService.GetFarmacias(Configuration.GetValue<string>("URL_FARMACIAS"));

                List<Farmacia> farmacias = JsonConvert.DeserializeObject<List<Farmacia>>(response);

                // The radius is re-parsed inside the lambda for each pharmacy: a comma becomes a
                // dot and is read with the invariant culture, so "1,5" and "1.5" both give 1.5. A
                // missing or non-numeric radius throws here and ends in a 400.
                var listadoCercanas = farmacias.FindAll(x => Calculations.DistanceCalculation(geolocalizacion.lat, geolocalizacion.lon, x.local_lat, x.local_lng) <= Convert.ToDouble(geolocalizacion.radius.Replace(",", "."), CultureInfo.InvariantCulture));

                return Ok(listadoCercanas);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                return BadRequest(ex.Message);
            }
        }

        [HttpGet("turno")]
        public ActionResult<IEnumerable<Farmacia>> FarmaciasTurno([FromQuery] Geolocalizacion geolocalizacion)
        {
            try
            {
                // Same radius filter as the cercanas action, but the list comes from
                // URL_FARMACIAS_TURNO.
                string response = FarmaciaService.GetFarmacias(Configuration.GetValue<string>("URL_FARMACIAS_TURNO"));

                List<Farmacia> farmacias = JsonConvert.DeserializeObject<List<Farmacia>>(response);

                var listadoCercanas = farmacias.FindAll(x => Calculations.DistanceCalculation(geolocalizacion.lat, geolocalizacion.lon, x.local_lat, x.local_lng) <= Convert.ToDouble(geolocalizacion.radius.Replace(",", "."), CultureInfo.InvariantCulture));

                return Ok(listadoCercanas);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                return BadRequest(ex.Message);
            }
        }

        [HttpGet("municipales")]
        public ActionResult<IEnumerable<Farmacia>> FarmaciasMuni([FromQuery] Geolocalizacion geolocalizacion)
        {
            try
            {
                // Same radius filter again, this time over the list from
                // URL_FARMACIAS_MUNICIPALES.
                string response = FarmaciaService.GetFarmacias(Configuration.GetValue<string>("URL_FARMACIAS_MUNICIPALES"));

                List<Farmacia> farmacias = JsonConvert.DeserializeObject<List<Farmacia>>(response);

                var listadoCercanas = farmacias.FindAll(x => Calculations.DistanceCalculation(geolocalizacion.lat, geolocalizacion.lon, x.local_lat, x.local_lng) <= Convert.ToDouble(geolocalizacion.radius.Replace(",", "."), CultureInfo.InvariantCulture));

                return Ok(listadoCercanas);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                return BadRequest(ex.Message);
            }
        }
    }
}
