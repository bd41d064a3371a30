/*
 * Exercises the API endpoints that rely on outside services (pharmacy feeds, regions and communes,
 * map addresses and Clave Única sign-in) plus the pharmacy import, with the external endpoints
 * served from StandInServices.Program.Url. xUnit makes a new instance of this class for each test,
 * so InitializeAsync awaits OutsideServices.Start before every test, while the ApiFactory fixture
 * and its database are shared by all of them. The sign-in tests create users through the fixture
 * first. They then get an authorization code straight from the authorize endpoint and exchange it
 * through the API's /api/clave-unica POST.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SistemaDeFarmaciasAPI.Entities;
using Xunit;

namespace SistemaDeFarmaciasAPI.Tests
{
    public class OutsideServicesTests : IClassFixture<ApiFactory>, IAsyncLifetime
    {
        private readonly ApiFactory _api;

        public OutsideServicesTests(ApiFactory api) => _api = api;

        /// <summary>
        /// This runs before every test, and DisposeAsync does nothing, so whatever Start begins is
        /// not stopped between tests.
        /// </summary>
        public Task InitializeAsync() => OutsideServices.Start();

        public Task DisposeAsync() => Task.CompletedTask;

        /// <summary>
        /// GetStringAsync throws on a non-success status, so a failing endpoint fails the test here
        /// rather than at a JSON assertion.
        /// </summary>
        private async Task<JsonElement> Get(string url) => JsonDocument.Parse(await _api.Client().GetStringAsync(url)).RootElement;

        /// <summary>
        /// Ids keeps the response order, so each Assert.Equal against an array below also checks
        /// the order.
        /// </summary>
        private static IEnumerable<string> Ids(JsonElement farmacias) => farmacias.EnumerateArray().Select(f => f.GetProperty("local_id").GetString());

        [Fact]
        public async Task PharmacyFeedsAreListedAndFilteredByRadius()
        {
            // The unfiltered listing has six entries, while the radius searches below return at
            // most three.
            Assert.Equal(6, (await Get("/api/farmacias")).GetArrayLength());
            const string centro = "lat=-33.4449&lon=-70.6500&radius=5";
            // A radius of 5 around this point keeps 1001, 1002 and 1003. The turno and municipales
            // endpoints split that same set into {1001, 1003} and {1002}, and narrowing the radius
            // to 0.5 leaves only 1001.
            Assert.Equal(new[] { "1001", "1002", "1003" }, Ids(await Get("/api/farmacias/cercanas?" + centro)));
            Assert.Equal(new[] { "1001", "1003" }, Ids(await Get("/api/farmacias/turno?" + centro)));
            Assert.Equal(new[] { "1002" }, Ids(await Get("/api/farmacias/municipales?" + centro)));
            Assert.Equal(new[] { "1001" }, Ids(await Get("/api/farmacias/cercanas?lat=-33.4449&lon=-70.6500&radius=0.5")));

            // WithWebHostBuilder builds a separate host whose URL_FARMACIAS points at a path that
            // answers 404. The shared fixture is left unchanged, and the using disposes this host.
            using var down = _api.WithWebHostBuilder(b => b.ConfigureAppConfiguration((_, c) => c.AddInMemoryCollection(new Dictionary<string, string> { ["URL_FARMACIAS"] = StandInServices.Program.Url + "/no-existe" })));
            var failed = await down.CreateClient().GetAsync("/api/farmacias");
            // The API is expected to turn the feed failure into a 400 whose body is the exception
            // message text.
            Assert.Equal((HttpStatusCode.BadRequest, "The remote server returned an error: (404) Not Found."), (failed.StatusCode, await failed.Content.ReadAsStringAsync()));
        }

        [Fact]
        public async Task RegionsAndTheirCommunesAreListed()
        {
            Assert.Contains((await Get("/api/regiones")).EnumerateArray(), r => r.GetProperty("nombre").GetString() == "Valparaíso");
            // The communes of region 5 must be exactly these two names, in this order.
            Assert.Equal(new[] { "VALPARAISO", "VIÑA DEL MAR" }, (await Get("/api/comunas/region/5")).EnumerateArray().Select(c => c.GetProperty("nombre").GetString()));
        }

        [Fact]
        public async Task MapsGivesTheAddressOfThePoint()
        {
            // The point is passed as a single "lat,lng" value, and the response keeps the status,
            // results and formatted_address shape.
            var maps = await Get("/api/maps?latlng=-33.5100,-70.7570");
            Assert.Equal("OK", maps.GetProperty("status").GetString());
            Assert.Equal("AV. PAJARITOS 1900, MAIPU, Chile", maps.GetProperty("results")[0].GetProperty("formatted_address").GetString());
        }

        [Fact]
        public async Task ClaveUnicaRedirectsToTheSignInAndLogsOut()
        {
            var redirect = await _api.Client().GetAsync("/api/clave-unica?state=abc");
            // Asserting Redirect here requires that _api.Client() does not follow redirects;
            // otherwise the final status would be seen instead.
            Assert.Equal(HttpStatusCode.Redirect, redirect.StatusCode);
            var query = HttpUtility.ParseQueryString(redirect.Headers.Location.Query);
            // The state query value "abc" must be echoed unchanged into the redirect.
            Assert.Equal(("sistema-de-farmacias", "http://localhost:4200/clave-unica", "openid run name", "abc"),
                (query["client_id"], query["redirect_uri"], query["scope"], query["state"]));
            var logout = await _api.Client().GetAsync("/api/clave-unica/logout");
            Assert.Equal((HttpStatusCode.Redirect, StandInServices.Program.Url + "/api/v1/accounts/app/logout"), (logout.StatusCode, logout.Headers.Location.ToString()));
        }

        /// <summary>
        /// SignIn uses its own HttpClient with auto-redirect turned off, so the authorize
        /// response's Location header can be read and its code parameter returned. It sends the
        /// same redirect_uri and state "s" that Token later posts.
        /// </summary>
        private static async Task<string> SignIn(string run)
        {
            using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["run"] = run, ["redirect_uri"] = "http://localhost:4200/clave-unica", ["state"] = "s" });
            var response = await client.PostAsync(StandInServices.Program.Url + "/openid/authorize/", form);
            return HttpUtility.ParseQueryString(response.Headers.Location.Query)["code"];
        }

        /// <summary>
        /// The code and state travel in the query string, with a null body.
        /// </summary>
        private Task<HttpResponseMessage> Token(string code) => _api.Client().PostAsync($"/api/clave-unica?code={code}&state=s", null);

        [Fact]
        public async Task ClaveUnicaSignInGivesAJwtWithTheUserAndRoles()
        {
            // The user is stored with the run "123456785", but sign-in sends "12.345.678-5".
            // Success therefore requires the API to match the dotted, dashed form to the plain
            // one.
            var (userId, _) = await _api.CreateUser("SuperAdmin", "123456785");
            var body = JsonDocument.Parse(await (await Token(await SignIn("12.345.678-5"))).Content.ReadAsStringAsync()).RootElement;
            var jwt = new JwtSecurityTokenHandler().ReadJwtToken(body.GetProperty("token").GetString());
            // First throws if a claim is missing, so an absent uid or roleName claim fails the
            // test.
            Assert.Equal((userId, "SuperAdmin"), (jwt.Claims.First(c => c.Type == "uid").Value, jwt.Claims.First(c => c.Type == "roleName").Value));
            Assert.True(body.GetProperty("expiration").GetDateTime() > DateTime.UtcNow);
        }

        [Fact]
        public async Task ClaveUnicaRefusesUnknownDeletedAndLockedUsers()
        {
            // A run with no matching user must give 404 with this message in the body.
            var unknown = await Token(await SignIn("9999999-9"));
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
            Assert.Contains("Usuario no encontrado en nuestros sistemas", await unknown.Content.ReadAsStringAsync());

            var (deletedId, _) = await _api.CreateUser("LocalAdmin", "111111114");
            // The account still exists, but an EDeletedUsers row for its id is enough to make
            // sign-in return 401.
            await _api.Seed(new EDeletedUsers { IdUser = deletedId, fecha_eliminacion = DateTime.Now });
            Assert.Equal(HttpStatusCode.Unauthorized, (await Token(await SignIn("11111111-4"))).StatusCode);

            var (lockedId, _) = await _api.CreateUser("LocalAdmin", "222222225");
            // A new scope is needed because UserManager is resolved per scope; setting the lockout
            // end a day ahead must also yield 401.
            using (var scope = _api.Services.CreateScope())
            {
                var users = scope.ServiceProvider.GetRequiredService<UserManager<IdentityUser>>();
                await users.SetLockoutEndDateAsync(await users.FindByIdAsync(lockedId), DateTimeOffset.UtcNow.AddDays(1));
            }
            Assert.Equal(HttpStatusCode.Unauthorized, (await Token(await SignIn("22222222-5"))).StatusCode);
        }

        [Fact]
        public async Task ImportedPharmaciesAreTheFeedsWithCoordinates()
        {
            Assert.Equal(HttpStatusCode.OK, (await _api.Client().GetAsync("/api/importaciones/farmacias")).StatusCode);
            // After the import returns 200, the row is read straight from the database through
            // WithContext.
            var farmacia = await _api.WithContext(c => c.EFarmacia.SingleAsync(f => f.codigo == "1004"));
            Assert.Equal(("FARMACIA MAIPU", "MAIPU", -33.5104, -70.7572), (farmacia.nombre, farmacia.comuna, farmacia.latitud, farmacia.longitud));
            // The codes are sorted before comparison, so only the set matters. It includes 1004
            // and 1005, which none of the radius searches returned.
            Assert.Equal(new[] { "1001", "1002", "1003", "1004", "1005" }, (await Get("/api/farmacias/todas")).EnumerateArray().Select(f => f.GetProperty("codigo").GetString()).OrderBy(c => c));
        }
    }
}
