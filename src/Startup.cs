using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SistemaDeFarmaciasAPI.Contexts;
using Microsoft.EntityFrameworkCore;

using System.Text;
using System;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using System.IO;

namespace SistemaDeFarmaciasAPI
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // Scoped lifetime gives each request its own context, shared by the services resolved
            // within that request.
            services.AddDbContext<ApplicationDbContext>(options =>
            options.UseSqlServer(Configuration.GetConnectionString("defaultConnection")), ServiceLifetime.Scoped);

            services.AddCors(options => {
                // This policy name must match the one passed to UseCors in Configure.
                options.AddPolicy("_myAllowSpecificOrigins",
                                                builder => {     
                                                    builder.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod();
                                                }                        
                    
                    );
            });

            services.AddControllers();
            services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new Microsoft.OpenApi.Models.OpenApiInfo { Title = "SistemaDeFarmaciasAPI", Version = "v1" });
               
            });

            // Only the non-alphanumeric rule is relaxed; the other Identity password defaults
            // still apply.
            services.AddIdentity<IdentityUser, IdentityRole>(config => {
                config.Password.RequireNonAlphanumeric = false;
            })
            .AddEntityFrameworkStores<ApplicationDbContext>()
            .AddDefaultTokenProviders();

            // "Bearer" matches the default scheme name registered by AddJwtBearer.
            services.AddAuthentication("Bearer")
            .AddJwtBearer(options => {
                // Issuer and audience are not checked because BuildTokenAdmin issues tokens with
                // both null. JWT_KEY must be the same key used to sign them. With ClockSkew at
                // zero, a token is rejected the moment it expires, without the default grace
                // period. Roles are read from the roleName claims that BuildTokenAdmin writes.
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ValidateLifetime = true,
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(Configuration["JWT_KEY"])),
                    ClockSkew = TimeSpan.Zero,
                    RoleClaimType = "roleName"
                };
            });

        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            // The {Date} placeholder gives one log file per day.
            loggerFactory.AddFile(Path.Combine(Path.DirectorySeparatorChar.ToString(), "Logs", "sistema-de-farmacias-{Date}.log"));
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            
            // Swagger is served in every environment, not only in development.
            app.UseSwagger();
            app.UseSwaggerUI(c =>
            {
                c.SwaggerEndpoint("/swagger/v1/swagger.json", "SistemaDeFarmaciasAPI v1");
            });

            app.UseHttpsRedirection();

            app.UseRouting();

            // Must stay between UseRouting and UseEndpoints for the policy to apply to routed
            // endpoints.
            app.UseCors("_myAllowSpecificOrigins");

            app.UseAuthorization();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
        }
    }
}
