/*
 * Returns the comunas of one region by calling an outside service. The region id from the route
 * replaces the "{idRegion}" placeholder in the URL_COMUNAS setting. The JSON body is deserialized
 * as a list of Comuna and returned as is. A new HttpClient is created and disposed on every
 * request.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/comunas")]
    [ApiController]
    public class ComunasController : ControllerBase
    {
        public ComunasController(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        [HttpGet("region/{idRegion}")]
        public async Task<ActionResult<IEnumerable<Comuna>>> GetComunas(string idRegion)
        {

            List<Comuna> localidades = new List<Comuna>();

            using (var httpClient = new HttpClient())
            {
                // The response is read without checking its status code, so an error body also
                // goes to the deserializer.
                using (var response = await httpClient.GetAsync(Configuration.GetValue<string>("URL_COMUNAS").Replace("{idRegion}", idRegion)))
                {
                    string apiResponse = await response.Content.ReadAsStringAsync();
                    // A body of "null" leaves localidades null, and that null is what gets
                    // returned.
                    localidades = JsonConvert.DeserializeObject<List<Comuna>>(apiResponse);
                }
            }

            return Ok(localidades);
        }
    }
}
