/*
 * Proxies reverse geocoding: MapService.GetMaps fetches a URL built from the latlng query value,
 * and the JSON reply is returned as a single Maps object.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SistemaDeFarmaciasAPI.Models;
using SistemaDeFarmaciasAPI.Services;
using System.Collections.Generic;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/maps")]
    [ApiController]
    public class MapController : ControllerBase
    {
        private readonly ILogger<MapController> _logger;
        public MapController(IConfiguration configuration, ILogger<MapController> logger)
        {
            _logger = logger;
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        [HttpGet]
        public ActionResult<IEnumerable<Maps>> Maps([FromQuery] string latlng)
        {
            // The URL is the apiMaps base plus the geocode path, with latlng inserted as given and
            // the mapsKey setting appended as the key parameter.
            var mapService = MapService.GetMaps(Configuration.GetValue<string>("apiMaps") + "/maps/api/geocode/json?latlng=" + latlng + "&key=" + Configuration.GetValue<string>("mapsKey"), _logger);
            var maps = JsonConvert.DeserializeObject<Maps>(mapService);
            return Ok(maps);
        }

    }
}
