/*
 * Defines the Entity Framework Core model for the pharmacy API on top of the ASP.NET Identity
 * schema. IdentityDbContext supplies the user and role tables, and each DbSet adds one application
 * table. OnModelCreating first lets the base class map Identity, then declares what conventions
 * cannot infer. A price belongs to one pharmacy and one medicine, and a person links to many
 * pharmacies through a join row. A price history row points at a price by its two-part key, and
 * loads with their items and failed rows hang off a pharmacy and a person.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using SistemaDeFarmaciasAPI.Entities;

namespace SistemaDeFarmaciasAPI.Contexts
{
    /// <summary>
    /// The non-generic IdentityDbContext uses IdentityUser and IdentityRole with string keys, and
    /// Person reaches those users through userId.
    /// </summary>
    public class ApplicationDbContext : IdentityDbContext
    {
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options) { }

        public DbSet<Person> Person { get; set; }
        public DbSet<EDeletedUsers> EDeletedUsers { get; set; }
        public DbSet<EFarmacia> EFarmacia { get; set; }
        public DbSet<EPersonFarmacias> EPersonFarmacias { get; set; }
        public DbSet<EMedicamento> EMedicamento { get; set; }
        public DbSet<EPrecioFarmacia> EPrecioFarmacia { get; set; }
        public DbSet<EHistorialPrecio> EHistorialPrecio { get; set; }
        /// <summary>
        /// EF Core names a table after its DbSet property by default, so this table and the queries
        /// on it use the spelling Ecarga, not ECarga.
        /// </summary>
        public DbSet<ECarga> Ecarga { get; set; }
        public DbSet<ECargaItems> ECargaItems { get; set; }
        public DbSet<ECargaItemFallido> ECargaItemFallido { get; set; }
        public DbSet<EAction> EAction { get; set; }
        public DbSet<EActionRole> EActionRole { get; set; }

        // The migration is written by hand, without a model snapshot to compare against.
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
            => optionsBuilder.ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // Must run first: it maps the Identity tables that Person.User below points to.
            base.OnModelCreating(builder);

            builder.Entity<EPrecioFarmacia>(e =>
            {
                // One price row per medicine and pharmacy: a second row with the same (cod_tfc,
                // cod_farmacia) pair fails on save.
                e.HasKey(p => new { p.cod_tfc, p.cod_farmacia });
                e.HasOne(p => p.EFarmacia).WithMany(f => f.EPrecioFarmacias).HasForeignKey(p => p.cod_farmacia);
                e.HasOne(p => p.EMedicamento).WithMany(m => m.EPrecioFarmacias).HasForeignKey(p => p.cod_tfc);
            });
            builder.Entity<EPersonFarmacias>(e =>
            {
                // The key (cod_farmacia, personId) lets a person be linked to a given pharmacy at
                // most once.
                e.HasKey(p => new { p.cod_farmacia, p.personId });
                e.HasOne(p => p.EFarmacia).WithMany(f => f.EPersonFarmacias).HasForeignKey(p => p.cod_farmacia);
                e.HasOne(p => p.Person).WithMany(p => p.EPersonFarmacias).HasForeignKey(p => p.personId);
            });
            // A plain link row with no navigations and no foreign key declared to actions or
            // roles, so IdRole is not checked against the roles table.
            builder.Entity<EActionRole>().HasKey(a => new { a.IdAction, a.IdRole });
            // Keyed by IdUser, so a user can appear here at most once.
            builder.Entity<EDeletedUsers>().HasKey(d => d.IdUser);
            builder.Entity<ECarga>(e =>
            {
                e.HasOne(c => c.EFarmacia).WithMany(f => f.ECargas).HasForeignKey(c => c.cod_farmacia);
                // WithMany() without an argument makes the link one-way: a Person has no
                // collection of its loads.
                e.HasOne(c => c.Person).WithMany().HasForeignKey(c => c.personId);
            });
            // Items carry their load's id, but ECarga exposes no items collection; only failed
            // items are reachable from the load, through ECarga.ECargaItemFallido.
            builder.Entity<ECargaItems>().HasOne(i => i.ECarga).WithMany().HasForeignKey(i => i.EcargaId);
            builder.Entity<ECargaItemFallido>().HasOne(i => i.ECarga).WithMany(c => c.ECargaItemFallido).HasForeignKey(i => i.EcargaId);
            builder.Entity<EHistorialPrecio>(e =>
            {
                // The two foreign key columns must be listed in the same order as
                // EPrecioFarmacia's key, cod_tfc then cod_farmacia.
                e.HasOne(h => h.EPrecioFarmacia).WithMany(p => p.EHistorialPrecios).HasForeignKey(h => new { h.cod_tfc, h.cod_farmacia });
                e.HasOne(h => h.Person).WithMany().HasForeignKey(h => h.personId);
            });
            // Each Person points to one Identity user; IdentityUser gets no collection back.
            builder.Entity<Person>().HasOne(p => p.User).WithMany().HasForeignKey(p => p.userId);
        }
    }
}
