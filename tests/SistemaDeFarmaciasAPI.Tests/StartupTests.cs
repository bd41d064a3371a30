/*
 * Checks startup wiring: the Swagger document lists each controller route, the migrations create
 * the expected SQLite tables, both template endpoints return the CSV header row, and a request is
 * written to the day's log file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace SistemaDeFarmaciasAPI.Tests
{
    public class StartupTests : IClassFixture<ApiFactory>
    {
        /// <summary>
        /// Header is the exact first row that both bulk-load templates must return, compared after
        /// Trim removes any trailing newline.
        /// </summary>
        private const string Header = "CodigoTFC,CodigoInterno,NuevoPrecio,StockActual,CodigoBarra,DescripcionInterna";
        private readonly ApiFactory _api;

        public StartupTests(ApiFactory api) => _api = api;

        [Fact]
        public async Task ServesSwaggerWithEveryController()
        {
            var json = JsonDocument.Parse(await _api.Client().GetStringAsync("/swagger/v1/swagger.json"));
            // Route names are matched exactly against the Swagger path keys, including template
            // segments such as {idRegion}.
            var paths = json.RootElement.GetProperty("paths").EnumerateObject().Select(p => p.Name).ToList();
            foreach (var route in new[] { "/api/actions", "/api/actions-role", "/api/carga-individual", "/api/CargaMasiva/Finalizacion", "/api/clave-unica",
                "/api/comunas/region/{idRegion}", "/api/personas/farmacias", "/api/farmacias", "/api/cargas-masivas", "/api/importaciones/medicamentos",
                "/api/maps", "/api/regiones", "/api/roles", "/api/templates/carga-masiva" })
                Assert.Contains(route, paths);
        }

        [Fact]
        public async Task MigrationCreatesEveryTable()
        {
            // SqlQueryRaw<string> maps a column named Value, hence the alias.
            var tables = await _api.WithContext(c => c.Database.SqlQueryRaw<string>("SELECT name AS Value FROM sqlite_master WHERE type = 'table'").ToListAsync());
            foreach (var table in new[] { "AspNetUsers", "AspNetRoles", "AspNetUserRoles", "Person", "EDeletedUsers", "EFarmacia", "EPersonFarmacias", "EMedicamento",
                "EPrecioFarmacia", "EHistorialPrecio", "Ecarga", "ECargaItems", "ECargaItemFallido", "EAction", "EActionRole" })
                Assert.Contains(table, tables);
        }

        [Theory]
        [InlineData("/api/templates/carga-masiva")]
        [InlineData("/api/templates/carga-masiva2")]
        public async Task TemplatesGiveTheHeaderRow(string url)
        {
            Assert.Equal(Header, (await _api.Client().GetStringAsync(url)).Trim());
        }

        [Fact]
        public async Task ARequestWritesTheDaysLogFile()
        {
            // The random mark is put in the query string so this request's log line can be found
            // among earlier ones.
            var mark = Guid.NewGuid().ToString("N");
            await _api.Client().GetAsync("/api/templates/carga-masiva?marca=" + mark);
            // The folder is Logs at the root of the filesystem, not under the test output.
            var folder = Path.Combine(Path.DirectorySeparatorChar.ToString(), "Logs");
            var pattern = $"sistema-de-farmacias-{DateTime.Now:yyyyMMdd}*.log";
            // The log is polled up to 50 times, 200 ms apart (about 10 seconds), because writing
            // can lag behind the response.
            for (var i = 0; i < 50 && !Directory.EnumerateFiles(folder, pattern).Any(f => Read(f).Contains(mark)); i++)
                await Task.Delay(200);
            Assert.Contains(Directory.EnumerateFiles(folder, pattern), f => Read(f).Contains(mark));
        }

        private static string Read(string file)
        {
            // FileShare.ReadWrite allows reading while the logger still has the file open for
            // writing.
            using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
        }
    }
}
