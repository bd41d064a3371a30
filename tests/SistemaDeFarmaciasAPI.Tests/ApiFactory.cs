/*
 * Builds an in-process test host for the API, plus helpers the tests share. Each factory instance
 * gets its own temporary database and Semantikos file paths and puts them into configuration under
 * the StandIn environment. It runs the migration when the host is created, so every test class
 * using the factory as a fixture starts on empty tables. Seed and WithContext work in fresh DI
 * scopes. CreateUser makes an Identity user, role and Person, then builds a JWT with the API's own
 * AuthenticationServices. OutsideServices starts the local outside-service host once per process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SistemaDeFarmaciasAPI.Contexts;
using SistemaDeFarmaciasAPI.Entities;
using SistemaDeFarmaciasAPI.Services;

namespace SistemaDeFarmaciasAPI.Tests
{
    /// <summary>The API as Program and Startup join it, in environment StandIn, on a fresh SQLite file that the migration creates.</summary>
    public class ApiFactory : WebApplicationFactory<Program>
    {
        /// <summary>
        /// A new GUID per factory instance, so test classes running in the same process never share
        /// a database file.
        /// </summary>
        public string DatabaseFile { get; } = Path.Combine(Path.GetTempPath(), $"farmacias-{Guid.NewGuid():N}.db");
        public string SemantikosFile { get; } = Path.Combine(Path.GetTempPath(), $"semantikos-{Guid.NewGuid():N}.db");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseEnvironment("StandIn");
            // These sources are added after the app's own, so they win over the connection strings
            // in appsettings; Pooling=False stops pooled SQLite connections from keeping the file
            // open.
            builder.ConfigureAppConfiguration((_, config) => config.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ConnectionStrings:defaultConnection"] = $"Data Source={DatabaseFile};Pooling=False",
                ["ConnectionStrings:semantikosConnection"] = $"Data Source={SemantikosFile};Pooling=False",
            }));
        }

        protected override IHost CreateHost(IHostBuilder builder)
        {
            var host = base.CreateHost(builder);
            using var scope = host.Services.CreateScope();
            // Applied before any request is served; without it, the first query would find no
            // tables.
            scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Database.Migrate();
            return host;
        }

        /// <summary>
        /// Each call gets its own scope and context, so entities tracked in one call are not seen
        /// by the next, and the scope is disposed only after the awaited work ends.
        /// </summary>
        public async Task<T> WithContext<T>(Func<ApplicationDbContext, Task<T>> use)
        {
            using var scope = Services.CreateScope();
            return await use(scope.ServiceProvider.GetRequiredService<ApplicationDbContext>());
        }

        /// <summary>
        /// Saves objects of any mapped type in one SaveChanges. A duplicate key, such as a second
        /// price for the same medicine and pharmacy, fails the whole batch.
        /// </summary>
        public Task Seed(params object[] entities) => WithContext(context =>
        {
            context.AddRange(entities);
            return context.SaveChangesAsync();
        });

        /// <summary>A user made with UserManager, given a role, with its Person row, and the token the sign-in gives it.</summary>
        public async Task<(string Id, string Token)> CreateUser(string role, string rut, string name = "Ana")
        {
            using var scope = Services.CreateScope();
            var users = scope.ServiceProvider.GetRequiredService<UserManager<IdentityUser>>();
            var roles = scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>();
            // Creates the role only if it is missing, so several users, even across tests, can
            // share one role name.
            if (!await roles.RoleExistsAsync(role)) await roles.CreateAsync(new IdentityRole(role));
            // The user name is "u" plus the RUT, so each call needs a different RUT; Identity
            // refuses a duplicate user name.
            var user = new IdentityUser("u" + rut);
            await users.CreateAsync(user);
            await users.AddToRoleAsync(user, role);
            var context = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            context.Person.Add(new Person { name = name, lastName = "Rojas", rut = rut, email = $"{rut}@example.cl", userId = user.Id });
            await context.SaveChangesAsync();
            // The token is signed with JWT_KEY from the host's configuration and carries the roles
            // read back from Identity, so it holds the role just added.
            var key = Services.GetRequiredService<IConfiguration>()["JWT_KEY"];
            return (user.Id, AuthenticationServices.BuildTokenAdmin(await users.GetRolesAsync(user), user.Id, key).token);
        }

        public HttpClient Client(string token = null)
        {
            // Redirects are not followed, so a test sees each redirect response itself.
            var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            if (token != null) client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        /// <summary>
        /// All test pharmacies share one location; only the code-based fields vary, so codigo T1
        /// gives nombre "Farmacia T1" and direccion "Calle T1".
        /// </summary>
        public static EFarmacia Farmacia(string codigo) => new EFarmacia { codigo = codigo, nombre = "Farmacia " + codigo, direccion = "Calle " + codigo, latitud = -33.44, longitud = -70.65 };

        public static EMedicamento Medicamento(string codTfc) => new EMedicamento { cod_tfc = codTfc, nombre = "Medicamento " + codTfc, presentacion = "Comprimido", estado = "Vigente" };
    }

    /// <summary>The stand-in for the outside services, started once in this process on the address appsettings.json gives.</summary>
    public static class OutsideServices
    {
        /// <summary>
        /// Lazy runs Build and StartAsync on the first Start call only; later calls get the same
        /// task, so the fixed address is bound once per process.
        /// </summary>
        private static readonly Lazy<Task> Started = new(() => StandInServices.Program.Build(Array.Empty<string>()).StartAsync());

        public static Task Start() => Started.Value;
    }
}
