/*
 * Offers the bulk-import CSV template in two ways. carga-masiva2 streams a stored file from the
 * Plantillas folder under the content root. carga-masiva builds the CSV in memory with CsvHelper
 * from the PrecioFarmaciaDTO type.
 */
using System.Globalization;
using System.IO;
using System.Net.Http;
using CsvHelper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Hosting;
using SistemaDeFarmaciasAPI.DTOs;
using System.Collections.Generic;

namespace SistemaDeFarmaciasAPI.Controllers
{
    [Route("api/templates")]
    [ApiController]
    public class TemplatesController : ControllerBase
    {
        private IHostingEnvironment Environment;

        public TemplatesController(IHostingEnvironment _environment)
        {
            Environment = _environment;
        }

        [Route("carga-masiva2")]
        [HttpGet]
        public FileStreamResult Download()
        {
            string path = System.IO.Path.Combine(this.Environment.ContentRootPath, "Plantillas/") + "FormatoImportacionMasiva.csv";
            // FileMode.Open throws if the template file is missing. The stream is handed to the
            // FileStreamResult, which disposes it after writing the response.
            var stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            return File(stream, "text/csv");
        }

        [Route("carga-masiva")]
        [HttpGet]
        public FileStreamResult Download2()
        {

            var precios = new List<PrecioFarmaciaDTO>();

            using (var memoryStream = new MemoryStream())
            using (var streamWriter = new StreamWriter(memoryStream))
            using (var csvWriter = new CsvWriter(streamWriter, CultureInfo.InvariantCulture))
            {
                // The list is empty, so no data rows are written.
                csvWriter.WriteRecords(precios);

                // StreamWriter buffers output, so it must be flushed before the bytes are copied.
                // The bytes go into a new MemoryStream because the using blocks dispose the
                // originals when the method returns.
                streamWriter.Flush();
                var result = memoryStream.ToArray();
                var returnStream = new MemoryStream(result);

                return new FileStreamResult(returnStream, "text/csv")
                {
                    FileDownloadName = "FormatoImportacionMasiva.csv"
                };
            }
        }

    }
}
