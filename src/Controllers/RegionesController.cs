/*
 * Serves the list of regions by fetching JSON from the URL_REGIONES setting on every request and
 * returning it as Region objects.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/regiones")]
    [ApiController]
    public class RegionesController : ControllerBase
    {

        public RegionesController(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        [HttpGet]
        public async Task<ActionResult<System.Collections.Generic.IEnumerable<Region>>> getRegiones()
        {
            var regiones = new System.Collections.Generic.List<Region>();
            // A new HttpClient is created and disposed for each call. The response body is read
            // whatever its status code and handed to the deserializer.
            using (var httpClient = new HttpClient())
            {
                using (var response = await httpClient.GetAsync(Configuration.GetValue<string>("URL_REGIONES")))
                {
                    string apiResponse = await response.Content.ReadAsStringAsync();
                    // The reply must be a JSON array, and its items replace the empty list created
                    // above.
                    regiones = JsonConvert.DeserializeObject<System.Collections.Generic.List<Region>>(apiResponse);
                }
            }
            return Ok(regiones);
        }

    }
}
