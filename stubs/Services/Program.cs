// Stand-in for the outside services that the API calls, which can't be had here: the pharmacy feeds, regions and
// communes, reverse geocoding, and a plain stand-in for the ClaveÚnica sign-in. It serves the JSON files beside it
// on http://127.0.0.1:5100, the addresses appsettings.json gives.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace StandInServices
{
    public static class Program
    {
        public const string Url = "http://127.0.0.1:5100";

        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(Url);
            var app = builder.Build();

            var farmacias = Load("farmacias.json");
            var regiones = Load("regiones.json");
            var comunas = Load("comunas.json");

            app.MapGet("/farmacias", () => Json(farmacias));
            app.MapGet("/farmacias/turno", () => Json(farmacias.Where(f => (bool)f["turno"])));
            app.MapGet("/farmacias/municipales", () => Json(farmacias.Where(f => (bool)f["municipal"])));
            app.MapGet("/regiones", () => Json(regiones));
            app.MapGet("/regiones/{idRegion}/comunas", (string idRegion) => Json(comunas.Where(c => (string)c["region"] == idRegion)));
            app.MapGet("/maps/api/geocode/json", (string latlng, string key) => Geocode(farmacias, latlng, key));

            // ClaveÚnica: the sign-in form issues a code for the RUN typed in, the code buys a token when the
            // token request names the same redirect_uri, the token gives that RUN.
            var codes = new ConcurrentDictionary<string, (string Run, string RedirectUri)>();
            var tokens = new ConcurrentDictionary<string, string>();
            // The form asks only for a RUN and issues a code for whatever is typed, with no
            // password, whereas ClaveÚnica signs a person in with RUN and password.
            app.MapGet("/openid/authorize/", (string redirect_uri, string state) => Results.Content(
                "<html><body><form method=\"post\"><label>RUN <input name=\"run\" placeholder=\"12345678-9\"></label>" +
                $"<input type=\"hidden\" name=\"redirect_uri\" value=\"{WebUtility.HtmlEncode(redirect_uri)}\">" +
                $"<input type=\"hidden\" name=\"state\" value=\"{WebUtility.HtmlEncode(state)}\">" +
                "<button>Ingresar</button></form></body></html>", "text/html"));
            app.MapPost("/openid/authorize/", (HttpRequest request) =>
            {
                var form = request.Form;
                var code = Guid.NewGuid().ToString("N");
                codes[code] = (form["run"], form["redirect_uri"]);
                return Results.Redirect($"{form["redirect_uri"]}?code={code}&state={Uri.EscapeDataString(form["state"])}");
            });
            app.MapPost("/openid/token", (HttpRequest request) =>
            {
                // Only the code and redirect_uri are checked; client_id and client_secret are
                // never read, whereas a ClaveÚnica token request must carry the client's
                // credentials.
                if (!codes.TryRemove(request.Form["code"].ToString(), out var grant) || grant.RedirectUri != request.Form["redirect_uri"])
                    return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = grant.Run;
                return Json(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer" });
            });
            app.MapPost("/openid/userinfo", (HttpRequest request) =>
            {
                var token = request.Headers.Authorization.ToString().Replace("Bearer ", "");
                if (!tokens.TryGetValue(token, out var run)) return Results.Unauthorized();
                var parts = run.Replace(".", "").Split('-');
                var numero = parts.Length > 1 ? parts[0] : parts[0][..^1];
                var dv = parts.Length > 1 ? parts[1] : parts[0][^1..];
                return Json(new JsonObject { ["RolUnico"] = new JsonObject { ["numero"] = int.Parse(numero), ["DV"] = dv.ToUpperInvariant(), ["tipo"] = "RUN" } });
            });
            app.MapGet("/api/v1/accounts/app/logout", () => Results.Ok());
            return app;
        }

        private static JsonObject[] Load(string file)
            => JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file))).AsArray().Select(n => n.AsObject()).ToArray();

        private static IResult Json(JsonNode node) => Results.Content(node.ToJsonString(), "application/json");

        private static IResult Json(IEnumerable<JsonObject> items) => Json(new JsonArray(items.Select(i => i.DeepClone()).ToArray()));

        // Reverse geocoding: the address and commune of the pharmacy nearest to the point.
        private static IResult Geocode(JsonObject[] farmacias, string latlng, string key)
        {
            // Any non-empty key is accepted, whereas Google's API also answers REQUEST_DENIED for
            // a key that is invalid.
            if (string.IsNullOrEmpty(key)) return Json(new JsonObject { ["status"] = "REQUEST_DENIED", ["results"] = new JsonArray() });
            var point = (latlng ?? "").Split(',');
            if (point.Length != 2 || !double.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
                return Json(new JsonObject { ["status"] = "INVALID_REQUEST", ["results"] = new JsonArray() });

            double Coordinate(JsonObject f, string name) => double.TryParse((string)f[name], NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : double.NaN;
            // Answers with the address of the nearest pharmacy in farmacias.json, not the address
            // at the point as Google would.
            var nearest = farmacias
                .Where(f => !double.IsNaN(Coordinate(f, "local_lat")))
                .OrderBy(f => Math.Pow(Coordinate(f, "local_lat") - lat, 2) + Math.Pow((Coordinate(f, "local_lng") - lng) * Math.Cos(lat * Math.PI / 180), 2))
                .First();
            string direccion = (string)nearest["local_direccion"], comuna = (string)nearest["comuna_nombre"];
            JsonObject Component(string name, string shortName, params string[] types)
                => new JsonObject { ["long_name"] = name, ["short_name"] = shortName, ["types"] = new JsonArray(types.Select(t => JsonValue.Create(t)).ToArray()) };
            return Json(new JsonObject
            {
                ["status"] = "OK",
                ["results"] = new JsonArray(new JsonObject
                {
                    ["formatted_address"] = $"{direccion}, {comuna}, Chile",
                    ["address_components"] = new JsonArray(Component(direccion, direccion, "route"), Component(comuna, comuna, "locality", "political"), Component("Chile", "CL", "country", "political"))
                })
            });
        }
    }
}
