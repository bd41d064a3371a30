/*
 * Integration tests that drive the API over HTTP through ApiFactory, then read the database
 * directly to check what was stored. Every test in the class shares one factory and so one
 * database. Each test therefore seeds pharmacies and medicines under its own codes (T1, P1, I1, B1
 * and so on) and creates users with distinct RUTs to keep its rows apart. Covered are the pharmacy
 * list, actions and their role links, roles, person-pharmacy links, individual and bulk price
 * loads with their history, load listings and CSV downloads, and dummy prices. One test calls
 * CargaMasivaService.GenerateCargaMasiva directly, without HTTP.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Services;
using Xunit;

namespace SistemaDeFarmaciasAPI.Tests
{
    public class DatabaseJobsTests : IClassFixture<ApiFactory>
    {
        private readonly ApiFactory _api;

        public DatabaseJobsTests(ApiFactory api) => _api = api;

        /// <summary>
        /// Parses the body as JSON; a plain-text body would throw, which is why some checks read
        /// the string instead.
        /// </summary>
        private static async Task<JsonElement> Json(HttpResponseMessage response) => JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

        [Fact]
        public async Task StoredPharmaciesListOnlyCodeNameAndAddress()
        {
            await _api.Seed(ApiFactory.Farmacia("T1"));
            // Other tests may already have stored pharmacies in the shared database, so this test
            // finds its own by code rather than counting rows.
            var farmacia = (await Json(await _api.Client().GetAsync("/api/farmacias/todas"))).EnumerateArray().Single(f => f.GetProperty("codigo").GetString() == "T1");
            // Sequences are compared element by element, so the reply must hold exactly codigo,
            // nombre and direccion in this order, with the coordinates left out.
            Assert.Equal(new[] { "codigo", "nombre", "direccion" }, farmacia.EnumerateObject().Select(p => p.Name));
            Assert.Equal("Calle T1", farmacia.GetProperty("direccion").GetString());
        }

        [Fact]
        public async Task ActionsAndActionRolesAreCreatedListedAndDeleted()
        {
            // Two roles are needed: SuperAdmin makes the changes below, and LocalAdmin shows who
            // is refused.
            var (_, super) = await _api.CreateUser("SuperAdmin", "101010101");
            var (_, local) = await _api.CreateUser("LocalAdmin", "101010102");
            var client = _api.Client(super);
            // With no token the request fails authentication (401); a LocalAdmin token is
            // authenticated but refused (403), both before any body is handled.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _api.Client().PutAsJsonAsync("/api/actions", new { name = "Anónima" })).StatusCode);
            // rol-1 is never created as a role; the link is accepted because nothing ties IdRole
            // to the roles table.
            Assert.Equal(HttpStatusCode.Forbidden, (await _api.Client(local).PutAsJsonAsync("/api/actions-role", new { idAction = 1, idRole = "rol-1" })).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await _api.Client(local).DeleteAsync("/api/actions/1")).StatusCode);
            // PUT creates the action and returns it with its generated id, which every later call
            // here uses.
            var action = await Json(await client.PutAsJsonAsync("/api/actions", new { name = "Cargar precios", order = 1, group = "Precios" }));
            var id = action.GetProperty("id").GetInt32();
            Assert.Equal("Cargar precios", (await Json(await client.GetAsync($"/api/actions/{id}"))).GetProperty("name").GetString());
            Assert.Contains((await Json(await client.GetAsync("/api/actions"))).EnumerateArray(), a => a.GetProperty("id").GetInt32() == id);

            await client.PutAsJsonAsync("/api/actions-role", new { idAction = id, idRole = "rol-1" });
            // Exactly one link for rol-1, since no other test uses that role id.
            Assert.Single((await Json(await client.GetAsync("/api/actions-role/rol-1"))).EnumerateArray());
            Assert.Contains((await Json(await client.GetAsync("/api/actions-role"))).EnumerateArray(), r => r.GetProperty("idRole").GetString() == "rol-1");
            // The link is removed by the pair of role and action ids, the two parts of its key.
            await client.DeleteAsync($"/api/actions-role/rol-1/{id}");
            Assert.Empty((await Json(await client.GetAsync("/api/actions-role/rol-1"))).EnumerateArray());

            // The action is deleted only after its link, so no link row is left pointing at it.
            await client.DeleteAsync($"/api/actions/{id}");
            Assert.DoesNotContain((await Json(await client.GetAsync("/api/actions"))).EnumerateArray(), a => a.GetProperty("id").GetInt32() == id);
        }

        [Fact]
        public async Task RolesAndTheirActionsNeedAToken()
        {
            var (_, token) = await _api.CreateUser("Auditor", "111111111");
            // Identity generates the role id, so it is read back from the database; the link row
            // needs that id, not the role name.
            var roleId = await _api.WithContext(c => c.Roles.Where(r => r.Name == "Auditor").Select(r => r.Id).FirstAsync());
            await _api.Seed(new EAction { name = "Ver cargas" });
            var actionId = await _api.WithContext(c => c.EAction.Where(a => a.name == "Ver cargas").Select(a => a.Id).FirstAsync());
            await _api.Seed(new EActionRole { IdAction = actionId, IdRole = roleId });
            var client = _api.Client(token);

            // Listing roles needs a token, but any role may do it, even one made only for this
            // test.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _api.Client().GetAsync("/api/roles")).StatusCode);
            Assert.Contains((await Json(await client.GetAsync("/api/roles"))).EnumerateArray(), r => r.GetProperty("name").GetString() == "Auditor");
            // The /n/{name} route looks the role up by name; [0] is safe because this role has
            // exactly one action.
            Assert.Equal(actionId, (await Json(await client.GetAsync("/api/roles/n/Auditor/actions")))[0].GetProperty("idAction").GetInt32());
            Assert.Equal(actionId, (await Json(await client.GetAsync("/api/roles/actions")))[0].GetProperty("idAction").GetInt32());
        }

        [Fact]
        public async Task APersonsPharmaciesAreAssociatedListedAndRemoved()
        {
            var (userId, token) = await _api.CreateUser("LocalAdmin", "222222222");
            // The person's id is not the Identity user id: the first POST takes personId, while
            // the routes with an id in the path take userId.
            var personId = await _api.WithContext(c => c.Person.Where(p => p.userId == userId).Select(p => p.Id).FirstAsync());
            await _api.Seed(ApiFactory.Farmacia("P1"), ApiFactory.Farmacia("P2"));
            var client = _api.Client(token);

            // The reply is 201 Created, and following its Location header returns the person's
            // pharmacies, with P1 first.
            var created = await client.PostAsJsonAsync("/api/personas/farmacias", new { personId, cod_farmacia = "P1" });
            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            Assert.Equal("P1", (await Json(await client.GetAsync(created.Headers.Location)))[0].GetProperty("codigo").GetString());

            // The same link posted twice gives 200, then 409 Conflict, so a person-pharmacy link
            // exists at most once.
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync($"/api/personas/{userId}/farmacias", new { cod_farmacia = "P2" })).StatusCode);
            var again = await client.PostAsJsonAsync($"/api/personas/{userId}/farmacias", new { cod_farmacia = "P2" });
            Assert.Equal(HttpStatusCode.Conflict, again.StatusCode);
            // Sorted before comparing, because the order of the API's reply is not checked.
            Assert.Equal(new[] { "P1", "P2" }, (await Json(await client.GetAsync("/api/personas/farmacias"))).EnumerateArray().Select(f => f.GetProperty("codigo").GetString()).OrderBy(c => c));

            // Removal by user id and pharmacy code gives 204, leaving only P1.
            Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/personas/{userId}/farmacias/P2")).StatusCode);
            Assert.Single((await Json(await client.GetAsync($"/api/personas/{userId}/farmacias"))).EnumerateArray());

            var (_, otro) = await _api.CreateUser("LocalAdmin", "222222223");
            var (_, super) = await _api.CreateUser("SuperAdmin", "222222224");
            // Another LocalAdmin gets 400 on each route about this user's pharmacies: reading,
            // deleting and both ways of adding. The four requests start together when the array is
            // built and are awaited one by one.
            foreach (var refused in new[] { _api.Client(otro).GetAsync($"/api/personas/{userId}/farmacias"), _api.Client(otro).DeleteAsync($"/api/personas/{userId}/farmacias/P1"),
                _api.Client(otro).PostAsJsonAsync($"/api/personas/{userId}/farmacias", new { cod_farmacia = "P2" }), _api.Client(otro).PostAsJsonAsync("/api/personas/farmacias", new { personId, cod_farmacia = "P2" }) })
                Assert.Equal(HttpStatusCode.BadRequest, (await refused).StatusCode);
            // A SuperAdmin may read another user's links, and the refused POSTs above added
            // nothing.
            Assert.Single((await Json(await _api.Client(super).GetAsync($"/api/personas/{userId}/farmacias"))).EnumerateArray());

            // An unknown user id gives 404 with a message that is compared exactly.
            var unknown = await _api.Client(super).GetAsync("/api/personas/nadie/farmacias");
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
            Assert.Equal("Usario no encontrado", (await Json(unknown)).GetProperty("message").GetString());
        }

        [Fact]
        public async Task IndividualLoadUpdatesThePriceAndWritesItsHistory()
        {
            var (_, token) = await _api.CreateUser("LocalAdmin", "333333333");
            // M-I2 is a known medicine with no price at I1, which is what makes the second lookup
            // give 404.
            await _api.Seed(ApiFactory.Farmacia("I1"), ApiFactory.Medicamento("M-I1"), ApiFactory.Medicamento("M-I2"),
                new EPrecioFarmacia { cod_tfc = "M-I1", cod_farmacia = "I1", precio = 1000, stock = 10 });
            var client = _api.Client(token);

            var found = await Json(await client.GetAsync("/api/carga-individual?cod_tfc=M-I1&cod_farmacia=I1"));
            Assert.Equal(1000, found.GetProperty("precio").GetDecimal());
            var missing = await client.GetAsync("/api/carga-individual?cod_tfc=M-I2&cod_farmacia=I1");
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            Assert.Equal("No se ha encontrado el medicamento", (await Json(missing)).GetProperty("message").GetString());

            // With precio "1500" and stock "", the stored row goes from (1000, 10) to (1500, 10),
            // as checked below.
            var carga = new { cod_tfc = "M-I1", cod_farmacia = "I1", precio = "1500", stock = "" };
            Assert.Equal("El medicamento se ha modificado exitosamente.", (await Json(await client.PutAsJsonAsync("/api/carga-individual/cargar", carga))).GetProperty("message").GetString());
            // Sending the same load again reports no change and writes no second history row,
            // hence the Single check below.
            Assert.Equal("No se han realizado modificaciones.", (await Json(await client.PutAsJsonAsync("/api/carga-individual/cargar", carga))).GetProperty("message").GetString());

            // AsNoTracking in a fresh scope reads the row as stored, not a cached copy.
            var precio = await _api.WithContext(c => c.EPrecioFarmacia.AsNoTracking().SingleAsync(p => p.cod_tfc == "M-I1"));
            var historial = await _api.WithContext(c => c.EHistorialPrecio.Where(h => h.cod_farmacia == "I1").ToListAsync());
            Assert.Equal((1500m, 10), (precio.precio, precio.stock));
            var row = Assert.Single(historial);
            // The history row holds the new price, the kept stock and the price row's update time,
            // so both were written from one timestamp.
            Assert.Equal((1500m, 10, precio.fecha_actualizacion), (row.precio, row.stock, row.fecha_actualizacion));
        }

        /// <summary>
        /// Builds the form the bulk load reads: cod_farmacia as a text field, which may list
        /// several codes separated by commas, and a CSV with a fixed header to which each test
        /// appends its rows. The default file name ends in .csv.
        /// </summary>
        private static MultipartFormDataContent Upload(string codFarmacia, string csv, string fileName = "carga.csv")
            => new MultipartFormDataContent
            {
                { new StringContent(codFarmacia), "cod_farmacia" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes("CodigoTFC,CodigoInterno,NuevoPrecio,StockActual,CodigoBarra,DescripcionInterna\n" + csv)), "file", fileName }
            };

        [Fact]
        public async Task BulkLoadStoresPricesHistoryItemsAndFailedRows()
        {
            var (_, token) = await _api.CreateUser("LocalAdmin", "444444444");
            await _api.Seed(ApiFactory.Farmacia("B1"), ApiFactory.Farmacia("B2"), ApiFactory.Medicamento("M-B1"), ApiFactory.Medicamento("M-B2"),
                new EPrecioFarmacia { cod_tfc = "M-B2", cod_farmacia = "B1", precio = 900, stock = 1 });

            // Two pharmacies times three rows makes total 6; NO-EXISTE fails once at each
            // pharmacy, giving errorMessage 2, a count of failed rows.
            var response = await _api.Client(token).PostAsync("/api/CargaMasiva/Finalizacion",
                Upload("B1,B2", "M-B1,I-1,2500,30,780001,Uno\nM-B2,I-2,1200,5,780002,Dos\nNO-EXISTE,I-3,10,1,780003,Tres\n"));
            var body = await Json(response);
            Assert.Equal((2, 6), (body.GetProperty("errorMessage").GetInt32(), body.GetProperty("total").GetInt32()));

            var precios = await _api.WithContext(c => c.EPrecioFarmacia.Where(p => p.cod_farmacia == "B1").OrderBy(p => p.cod_tfc).ToListAsync());
            // At B1, M-B1 gets a new price row and M-B2's 900/1 becomes 1200/5; ordering by
            // cod_tfc puts M-B1 first.
            Assert.Equal(new[] { (2500m, 30), (1200m, 5) }, precios.Select(p => (p.precio, p.stock)));
            // Four history rows: the two good rows at each of the two pharmacies.
            Assert.Equal(4, await _api.WithContext(c => c.EHistorialPrecio.CountAsync(h => h.cod_farmacia == "B1" || h.cod_farmacia == "B2")));
            var cargas = await _api.WithContext(c => c.Ecarga.Include(e => e.ECargaItemFallido).Where(e => e.cod_farmacia == "B1" || e.cod_farmacia == "B2").ToListAsync());
            // One load record per pharmacy, each with 3 rows (2 correct, 1 wrong), hence OK_ERROR
            // and the count in the remark.
            Assert.All(cargas, e => Assert.Equal(("OK_ERROR", "1 registros presentan observaciones.", 3, 2, 1),
                (e.estado_carga, e.observaciones_carga, e.total_registros, e.total_registros_correctos, e.total_registros_erroneos)));
            Assert.All(cargas, e => Assert.Equal("Medicamento no encontrado", Assert.Single(e.ECargaItemFallido).desc_error));
            // All three CSV rows, good and bad, are stored as items of the load, not only the
            // correct ones.
            Assert.Equal(3, await _api.WithContext(c => c.ECargaItems.CountAsync(i => i.EcargaId == cargas[0].Id)));
        }

        [Fact]
        public async Task BulkLoadGoesOnAfterARowFailsToSave()
        {
            var (_, token) = await _api.CreateUser("LocalAdmin", "444444445");
            await _api.Seed(ApiFactory.Farmacia("G1"), ApiFactory.Medicamento("M-G1"), ApiFactory.Medicamento("M-G2"), ApiFactory.Medicamento("M-G3"),
                new EPrecioFarmacia { cod_tfc = "M-G3", cod_farmacia = "G1", precio = 900, stock = 1 });
            // SQL Server refuses a cod_gtin longer than its 50 characters; SQLite needs this trigger to do the same.
            await _api.WithContext(c => c.Database.ExecuteSqlRawAsync("CREATE TRIGGER IF NOT EXISTS gtin50 BEFORE INSERT ON EHistorialPrecio WHEN length(NEW.cod_gtin) > 50 BEGIN SELECT RAISE(ABORT, 'cod_gtin'); END"));
            // Rows 1 and 3 carry 60-digit barcodes, so their history insert aborts and row 2 alone
            // is saved: errorMessage 2 out of total 3.
            var response = await _api.Client(token).PostAsync("/api/CargaMasiva/Finalizacion",
                Upload("G1", $"M-G1,I-1,100,1,{new string('7', 60)},Uno\nM-G2,I-2,200,2,7802,Dos\nM-G3,I-3,300,3,{new string('7', 60)},Tres\n"));
            var body = await Json(response);
            Assert.Equal((2, 3), (body.GetProperty("errorMessage").GetInt32(), body.GetProperty("total").GetInt32()));

            var precios = await _api.WithContext(c => c.EPrecioFarmacia.Where(p => p.cod_farmacia == "G1").OrderBy(p => p.cod_tfc).Select(p => new { p.cod_tfc, p.precio }).ToListAsync());
            // M-G1 gets no price row and M-G3 keeps 900, so a row whose history fails leaves its
            // price untouched, while M-G2, which comes after a failure, is still saved.
            Assert.Equal(new[] { ("M-G2", 200m), ("M-G3", 900m) }, precios.Select(p => (p.cod_tfc, p.precio)));
            // Only M-G2 has history, so a failed row leaves no partial history either.
            Assert.Equal(new[] { "M-G2" }, await _api.WithContext(c => c.EHistorialPrecio.Where(h => h.cod_farmacia == "G1").Select(h => h.cod_tfc).ToListAsync()));
        }

        [Fact]
        public async Task BulkLoadRefusesOtherFilesPharmaciesAndRoles()
        {
            var (_, token) = await _api.CreateUser("LocalAdmin", "555555555");
            var (_, other) = await _api.CreateUser("Consulta", "555555556");
            await _api.Seed(ApiFactory.Farmacia("R1"));
            var client = _api.Client(token);

            // A file that is not .csv is refused before anything is read, with a plain-text reply.
            Assert.Equal("El archivo no tiene extensión CSV", await (await client.PostAsync("/api/CargaMasiva/Finalizacion", Upload("R1", "", "carga.txt"))).Content.ReadAsStringAsync());
            var unknown = await client.PostAsync("/api/CargaMasiva/Finalizacion", Upload("NO", ""));
            // An unknown pharmacy code gives 404 with a JSON message, compared exactly.
            Assert.Equal((HttpStatusCode.NotFound, "Farmacia no encotrada"), (unknown.StatusCode, (await Json(unknown)).GetProperty("message").GetString()));
            var refused = await _api.Client(other).PostAsync("/api/CargaMasiva/Finalizacion", Upload("R1", ""));
            // A Consulta user is refused with 400 and a plain-text reply, not 403.
            Assert.Equal((HttpStatusCode.BadRequest, "No posee los permisos necesarios."), (refused.StatusCode, await refused.Content.ReadAsStringAsync()));
        }

        [Fact]
        public void LoadStateFollowsItsWrongRows()
        {
            var farmacia = ApiFactory.Farmacia("S1");
            var person = new Person { Id = 1 };
            // 10 rows with 0 wrong gives OK; 7 correct and 3 wrong gives OK_ERROR with the count 3
            // in the remark; 0 correct and 10 wrong gives ERROR.
            Assert.Equal(("OK", "Sin Observaciones"), State(CargaMasivaService.GenerateCargaMasiva(farmacia, 10, 10, 0, person)));
            Assert.Equal(("OK_ERROR", "3 registros presentan observaciones."), State(CargaMasivaService.GenerateCargaMasiva(farmacia, 10, 7, 3, person)));
            Assert.Equal(("ERROR", "Todos los registros presentan observaciones."), State(CargaMasivaService.GenerateCargaMasiva(farmacia, 10, 0, 10, person)));

            // Reduces a load to its state and remark so each case is one tuple comparison.
            static (string, string) State(ECarga carga) => (carga.estado_carga, carga.observaciones_carga);
        }

        [Fact]
        public async Task LoadsAreListedFilteredAndDownloaded()
        {
            var (_, super) = await _api.CreateUser("SuperAdmin", "666666666", "Sofia");
            var (_, local) = await _api.CreateUser("LocalAdmin", "666666667", "Luis");
            var (_, other) = await _api.CreateUser("Consulta", "666666668");
            await _api.Seed(ApiFactory.Farmacia("C1"), ApiFactory.Medicamento("M-C1"));
            // Sofia's load has one good row and one unknown row, so its state is OK_ERROR; Luis's
            // has one good row, state OK, which is what the estado_carga=OK filter finds.
            await _api.Client(super).PostAsync("/api/CargaMasiva/Finalizacion", Upload("C1", "M-C1,I-1,100,1,7801,Uno\nNO-EXISTE,I-2,5,1,7802,Dos\n"));
            await _api.Client(local).PostAsync("/api/CargaMasiva/Finalizacion", Upload("C1", "M-C1,I-1,200,2,7801,Uno\n"));

            // The usuario filter matches the person's name, and Sofia made exactly one load.
            var all = (await Json(await _api.Client(super).GetAsync("/api/cargas-masivas?usuario=Sofia"))).EnumerateArray().ToList();
            var id = Assert.Single(all).GetProperty("id").GetInt32();
            Assert.Equal(2, (await Json(await _api.Client(super).GetAsync($"/api/cargas-masivas?fecha_creacion={DateTime.Now:yyyy-MM-dd}"))).GetArrayLength());
            // A date with no loads gives an empty array, not 404.
            Assert.Empty((await Json(await _api.Client(super).GetAsync("/api/cargas-masivas?fecha_creacion=2020-01-01"))).EnumerateArray());
            Assert.Equal("Luis", Assert.Single((await Json(await _api.Client(super).GetAsync("/api/cargas-masivas?estado_carga=OK"))).EnumerateArray()).GetProperty("name").GetString());
            // With no filters, a LocalAdmin sees only its own load.
            var own = Assert.Single((await Json(await _api.Client(local).GetAsync("/api/cargas-masivas"))).EnumerateArray());
            Assert.Equal("Luis", own.GetProperty("name").GetString());
            // The list gives the person as name, while the detail gives it as nombre.
            Assert.Equal("Luis", (await Json(await _api.Client(local).GetAsync($"/api/cargas-masivas/{own.GetProperty("id").GetInt32()}"))).GetProperty("nombre").GetString());
            // A Consulta user may not list loads at all.
            Assert.Equal(HttpStatusCode.BadRequest, (await _api.Client(other).GetAsync("/api/cargas-masivas")).StatusCode);

            Assert.Equal("Sofia", (await Json(await _api.Client(super).GetAsync($"/api/cargas-masivas/{id}"))).GetProperty("nombre").GetString());
            Assert.Equal("NO-EXISTE", Assert.Single((await Json(await _api.Client(super).GetAsync($"/api/cargas-masivas/{id}/errores"))).EnumerateArray()).GetProperty("codigo_tfc").GetString());
            Assert.Equal(HttpStatusCode.Unauthorized, (await _api.Client().GetAsync($"/api/cargas-masivas/{id}/download")).StatusCode);
            // Luis may not open Sofia's load in any form: the detail, its errors and both
            // downloads all give 400.
            foreach (var url in new[] { "", "/errores", "/errores/download", "/download" })
                Assert.Equal(HttpStatusCode.BadRequest, (await _api.Client(local).GetAsync($"/api/cargas-masivas/{id}{url}")).StatusCode);
            // CSV lines end with CRLF; Trim drops the final line break, so splitting leaves no
            // empty last entry.
            var errores = (await _api.Client(super).GetStringAsync($"/api/cargas-masivas/{id}/errores/download")).Trim().Split("\r\n");
            Assert.Equal("Id,codigo_tfc,codigo_interno,nuevo_precio,stock_actual,codigo_barra,descripcion_interna,desc_error", errores[0]);
            // An error line starts with the row's Id, which varies between runs, so only its
            // ending is compared.
            Assert.EndsWith(",NO-EXISTE,I-2,5,1,7802,Dos,Medicamento no encontrado", Assert.Single(errores.Skip(1)));
            var items = (await _api.Client(super).GetStringAsync($"/api/cargas-masivas/{id}/download")).Trim().Split("\r\n");
            // The load download keeps every row, correct or not, in upload order and without an id
            // column.
            Assert.Equal(new[] { "codigo_tfc,codigo_interno,nuevo_precio,stock_actual,codigo_barra,descripcion_interna", "M-C1,I-1,100,1,7801,Uno", "NO-EXISTE,I-2,5,1,7802,Dos" }, items);
        }

        [Fact]
        public async Task DummyPricesAreMadeForKnownMedicines()
        {
            await _api.Seed(ApiFactory.Farmacia("D1"), ApiFactory.Medicamento("M-D0"), ApiFactory.Medicamento("M-D1"),
                new EPrecioFarmacia { cod_tfc = "M-D0", cod_farmacia = "D1", precio = 900, stock = 1 });
            // Sent without a token, so this endpoint needs none.
            await _api.Client().PostAsJsonAsync("/api/importaciones/precios-dummy",
                new { farmaciaId = "D1", buscarUnionPcMcDTOs = new[] { new { ConceptID_PC = "M-D0" }, new { ConceptID_PC = "M-D1" }, new { ConceptID_PC = "NO-EXISTE" } } });
            // M-D0 already had a price and is left out of the check; NO-EXISTE is not a known
            // medicine, so the only new row at D1 is for M-D1.
            var precio = Assert.Single(await _api.WithContext(c => c.EPrecioFarmacia.Where(p => p.cod_farmacia == "D1" && p.cod_tfc != "M-D0").ToListAsync()));
            // stock_min 1 and stock_max 1000 are fixed, and stock is checked only against those
            // bounds.
            Assert.Equal(("M-D1", 1, 1000), (precio.cod_tfc, precio.stock_min, precio.stock_max));
            Assert.InRange(precio.stock, 1, 1000);
        }
    }
}
