/*
 * Builds and removes the whole database schema for ApplicationDbContext when EF Core applies or
 * reverts this migration. Up first creates the ASP.NET Core Identity tables and the domain tables
 * that have no foreign keys. It then creates the tables whose foreign keys point at those, and
 * finally the secondary indexes, so every referenced table exists before a constraint names it.
 * Down drops the same nineteen tables, each dependent table before any table it references. The
 * migration id in the Migration attribute is what EF records once the migration is applied.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using SistemaDeFarmaciasAPI.Contexts;

#nullable disable

namespace SistemaDeFarmaciasAPI.Migrations
{
    /// <summary>
    /// Migracion incial de la BD usando NuGet Package Manager
    /// con update el comando = update-database
    /// </summary>
    [DbContext(typeof(ApplicationDbContext))]
    [Migration("20210101000000_Initial")]
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The tables with no foreign keys come first. String keys here are capped at 450
            // characters, which on SQL Server keeps an nvarchar key at 900 bytes, within the index
            // key size limit.
            migrationBuilder.CreateTable(
                name: "AspNetRoles",
                columns: table => new
                {
                    Id = table.Column<string>(maxLength: 450, nullable: false),
                    Name = table.Column<string>(maxLength: 256, nullable: true),
                    NormalizedName = table.Column<string>(maxLength: 256, nullable: true),
                    ConcurrencyStamp = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Id has no identity annotation, so the database does not generate role ids
                    // and every insert must supply one.
                    table.PrimaryKey("PK_AspNetRoles", x => x.Id);
                });

            // The normalized name and email columns are what the EmailIndex and UserNameIndex
            // created at the end of Up cover. The bool and int columns are non-nullable, so every
            // user row needs a value for each of them.
            migrationBuilder.CreateTable(
                name: "AspNetUsers",
                columns: table => new
                {
                    Id = table.Column<string>(maxLength: 450, nullable: false),
                    UserName = table.Column<string>(maxLength: 256, nullable: true),
                    NormalizedUserName = table.Column<string>(maxLength: 256, nullable: true),
                    Email = table.Column<string>(maxLength: 256, nullable: true),
                    NormalizedEmail = table.Column<string>(maxLength: 256, nullable: true),
                    EmailConfirmed = table.Column<bool>(nullable: false),
                    PasswordHash = table.Column<string>(nullable: true),
                    SecurityStamp = table.Column<string>(nullable: true),
                    ConcurrencyStamp = table.Column<string>(nullable: true),
                    PhoneNumber = table.Column<string>(nullable: true),
                    PhoneNumberConfirmed = table.Column<bool>(nullable: false),
                    TwoFactorEnabled = table.Column<bool>(nullable: false),
                    LockoutEnd = table.Column<DateTimeOffset>(nullable: true),
                    LockoutEnabled = table.Column<bool>(nullable: false),
                    AccessFailedCount = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // Every user foreign key in this migration targets this Id column: the claims,
                    // logins, roles and tokens tables, and Person.
                    table.PrimaryKey("PK_AspNetUsers", x => x.Id);
                });

            // The two annotations give the key a database-generated value on each provider: on SQL
            // Server an identity with seed 1 and increment 1, so the first row gets 1 and the next
            // 2, and on Sqlite an autoincrement. The column names order and group are SQL
            // keywords; migrations quote them, but hand-written SQL must quote them too.
            migrationBuilder.CreateTable(
                name: "EAction",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                        .Annotation("Sqlite:Autoincrement", true),
                    name = table.Column<string>(nullable: true),
                    order = table.Column<int>(nullable: false),
                    group = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EAction", x => x.Id);
                });

            // IdRole uses the same 450 length as AspNetRoles.Id so the two values can be compared
            // directly.
            migrationBuilder.CreateTable(
                name: "EActionRole",
                columns: table => new
                {
                    IdAction = table.Column<int>(nullable: false),
                    IdRole = table.Column<string>(maxLength: 450, nullable: false)
                },
                constraints: table =>
                {
                    // The composite key allows each action and role pair only once, and inserting
                    // the same pair again fails. No foreign key ties either column to EAction or
                    // AspNetRoles here, so deleting one of those rows does not remove rows from
                    // this table.
                    table.PrimaryKey("PK_EActionRole", x => new { x.IdAction, x.IdRole });
                });

            // IdUser uses the same 450 length as AspNetUsers.Id, but no foreign key ties the two
            // tables.
            migrationBuilder.CreateTable(
                name: "EDeletedUsers",
                columns: table => new
                {
                    IdUser = table.Column<string>(maxLength: 450, nullable: false),
                    fecha_eliminacion = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    // Keying on IdUser alone means a given user id can be recorded only once, and
                    // a second insert for the same id fails.
                    table.PrimaryKey("PK_EDeletedUsers", x => x.IdUser);
                });

            // The pharmacy key codigo is a caller-supplied string of up to 20 characters. The four
            // 2-character columns (estado, alopatica, homeopatica, movil) reject longer values on
            // SQL Server. latitud and longitud are non-nullable doubles, so every row carries both
            // coordinates.
            migrationBuilder.CreateTable(
                name: "EFarmacia",
                columns: table => new
                {
                    codigo = table.Column<string>(maxLength: 20, nullable: false),
                    nombre = table.Column<string>(maxLength: 150, nullable: true),
                    direccion = table.Column<string>(maxLength: 150, nullable: true),
                    telefono = table.Column<string>(maxLength: 20, nullable: true),
                    numero = table.Column<int>(nullable: false),
                    latitud = table.Column<double>(nullable: false),
                    longitud = table.Column<double>(nullable: false),
                    tipo = table.Column<string>(maxLength: 80, nullable: true),
                    estado = table.Column<string>(maxLength: 2, nullable: true),
                    alopatica = table.Column<string>(maxLength: 2, nullable: true),
                    homeopatica = table.Column<string>(maxLength: 2, nullable: true),
                    movil = table.Column<string>(maxLength: 2, nullable: true),
                    rut = table.Column<string>(maxLength: 13, nullable: true),
                    razon_social = table.Column<string>(maxLength: 150, nullable: true),
                    nombre_fantasia = table.Column<string>(maxLength: 140, nullable: true),
                    region = table.Column<string>(maxLength: 50, nullable: true),
                    comuna = table.Column<string>(maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    // EPrecioFarmacia, Ecarga and EPersonFarmacias all reference codigo with a
                    // 20-character column, so changing its length here means changing those
                    // columns to match.
                    table.PrimaryKey("PK_EFarmacia", x => x.codigo);
                });

            // cod_tfc is a caller-supplied key of up to 32 characters. fecha_actualizacion is
            // non-nullable, so each medicine row must carry a date.
            migrationBuilder.CreateTable(
                name: "EMedicamento",
                columns: table => new
                {
                    cod_tfc = table.Column<string>(maxLength: 32, nullable: false),
                    cod_isp = table.Column<string>(maxLength: 50, nullable: true),
                    cod_gtin = table.Column<string>(maxLength: 50, nullable: true),
                    nombre = table.Column<string>(maxLength: 150, nullable: true),
                    unidades = table.Column<int>(nullable: false),
                    presentacion = table.Column<string>(maxLength: 150, nullable: true),
                    laboratorio = table.Column<string>(maxLength: 150, nullable: true),
                    bioequivalente = table.Column<string>(maxLength: 2, nullable: true),
                    estado = table.Column<string>(maxLength: 100, nullable: true),
                    fecha_actualizacion = table.Column<DateTime>(nullable: false),
                    marca = table.Column<string>(maxLength: 150, nullable: true)
                },
                constraints: table =>
                {
                    // EPrecioFarmacia references cod_tfc by foreign key, and EHistorialPrecio
                    // copies it with the same 32-character length.
                    table.PrimaryKey("PK_EMedicamento", x => x.cod_tfc);
                });

            // From here on each table depends on one created above. Role claims get a
            // database-generated int key.
            migrationBuilder.CreateTable(
                name: "AspNetRoleClaims",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                        .Annotation("Sqlite:Autoincrement", true),
                    RoleId = table.Column<string>(maxLength: 450, nullable: false),
                    ClaimType = table.Column<string>(nullable: true),
                    ClaimValue = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetRoleClaims", x => x.Id);
                    // Cascade means deleting a role also deletes its claim rows in the same
                    // statement.
                    table.ForeignKey(
                        name: "FK_AspNetRoleClaims_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // User claims mirror the role claims table, keyed by a generated int and tied to a
            // user instead of a role.
            migrationBuilder.CreateTable(
                name: "AspNetUserClaims",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                        .Annotation("Sqlite:Autoincrement", true),
                    UserId = table.Column<string>(maxLength: 450, nullable: false),
                    ClaimType = table.Column<string>(nullable: true),
                    ClaimValue = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserClaims", x => x.Id);
                    // Deleting a user deletes that user's claims.
                    table.ForeignKey(
                        name: "FK_AspNetUserClaims_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // LoginProvider and ProviderKey are part of the key, so both are capped at 450
            // characters to fit the index limit.
            migrationBuilder.CreateTable(
                name: "AspNetUserLogins",
                columns: table => new
                {
                    LoginProvider = table.Column<string>(maxLength: 450, nullable: false),
                    ProviderKey = table.Column<string>(maxLength: 450, nullable: false),
                    ProviderDisplayName = table.Column<string>(nullable: true),
                    UserId = table.Column<string>(maxLength: 450, nullable: false)
                },
                constraints: table =>
                {
                    // The key makes a provider and provider-key pair map to exactly one row, so
                    // one external login cannot be linked to two users.
                    table.PrimaryKey("PK_AspNetUserLogins", x => new { x.LoginProvider, x.ProviderKey });
                    // Deleting a user deletes that user's external logins.
                    table.ForeignKey(
                        name: "FK_AspNetUserLogins_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This join table links users to roles, with one row per membership.
            migrationBuilder.CreateTable(
                name: "AspNetUserRoles",
                columns: table => new
                {
                    UserId = table.Column<string>(maxLength: 450, nullable: false),
                    RoleId = table.Column<string>(maxLength: 450, nullable: false)
                },
                constraints: table =>
                {
                    // The key starts with UserId, so a user's roles are found through the key,
                    // while the members of a role need IX_AspNetUserRoles_RoleId.
                    table.PrimaryKey("PK_AspNetUserRoles", x => new { x.UserId, x.RoleId });
                    // Deleting a role removes its memberships without touching the users.
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a user removes that user's memberships without touching the roles.
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Name is part of the key and is capped at 450 characters, while Value is unbounded.
            migrationBuilder.CreateTable(
                name: "AspNetUserTokens",
                columns: table => new
                {
                    UserId = table.Column<string>(maxLength: 450, nullable: false),
                    LoginProvider = table.Column<string>(maxLength: 450, nullable: false),
                    Name = table.Column<string>(maxLength: 450, nullable: false),
                    Value = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // The three-part key holds at most one token value for each user, provider and
                    // token name.
                    table.PrimaryKey("PK_AspNetUserTokens", x => new { x.UserId, x.LoginProvider, x.Name });
                    // Deleting a user deletes that user's tokens.
                    table.ForeignKey(
                        name: "FK_AspNetUserTokens_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Person keeps profile data beside the Identity user. uid, name, lastName, rut and
            // email are required, while userId is nullable, so a person row can exist without a
            // linked account. The four role flags are independent booleans, and nothing here
            // requires exactly one of them to be true.
            migrationBuilder.CreateTable(
                name: "Person",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                        .Annotation("Sqlite:Autoincrement", true),
                    uid = table.Column<string>(maxLength: 36, nullable: false),
                    name = table.Column<string>(maxLength: 50, nullable: false),
                    lastName = table.Column<string>(maxLength: 50, nullable: false),
                    rut = table.Column<string>(maxLength: 9, nullable: false),
                    email = table.Column<string>(maxLength: 256, nullable: false),
                    userId = table.Column<string>(maxLength: 450, nullable: true),
                    isSuperAdmin = table.Column<bool>(nullable: false),
                    isAdminLocal = table.Column<bool>(nullable: false),
                    isUsuarioNormal = table.Column<bool>(nullable: false),
                    isRepresentantelegal = table.Column<bool>(nullable: false),
                    createdAt = table.Column<DateTime>(nullable: true)
                },
                constraints: table =>
                {
                    // Ecarga, EPersonFarmacias and EHistorialPrecio all reference this int Id.
                    table.PrimaryKey("PK_Person", x => x.Id);
                    // No onDelete is given, so the default NoAction applies. Deleting an
                    // AspNetUsers row that a Person still references fails, and the Identity
                    // cascades above never run for it until userId is cleared or the person is
                    // removed.
                    table.ForeignKey(
                        name: "FK_Person_AspNetUsers_userId",
                        column: x => x.userId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id");
                });

            // This table holds one price and stock record for a medicine at a pharmacy. precio is
            // declared without precision, so the provider's default decimal mapping applies.
            // Nothing here requires stock_min to be at most stock_max or stock to be non-negative.
            migrationBuilder.CreateTable(
                name: "EPrecioFarmacia",
                columns: table => new
                {
                    cod_tfc = table.Column<string>(maxLength: 32, nullable: false),
                    cod_farmacia = table.Column<string>(maxLength: 20, nullable: false),
                    precio = table.Column<decimal>(nullable: false),
                    stock = table.Column<int>(nullable: false),
                    stock_min = table.Column<int>(nullable: false),
                    stock_max = table.Column<int>(nullable: false),
                    codigo_barra_framacia = table.Column<string>(nullable: true),
                    codigo_interno_farmacia = table.Column<string>(nullable: true),
                    descripcion_interna_farmacia = table.Column<string>(nullable: true),
                    fecha_actualizacion = table.Column<DateTime>(nullable: false),
                    fecha_actualizacion_stock = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    // The key allows one row per medicine and pharmacy pair. For example, medicine
                    // A can have a row at pharmacy P1 and another at P2, but never two at P1. The
                    // key starts with cod_tfc, so lookups by pharmacy alone rely on
                    // IX_EPrecioFarmacia_cod_farmacia.
                    table.PrimaryKey("PK_EPrecioFarmacia", x => new { x.cod_tfc, x.cod_farmacia });
                    // Deleting a pharmacy cascades to its price rows. The whole delete fails if
                    // any of those rows is still referenced by EHistorialPrecio, because that
                    // foreign key uses NoAction.
                    table.ForeignKey(
                        name: "FK_EPrecioFarmacia_EFarmacia_cod_farmacia",
                        column: x => x.cod_farmacia,
                        principalTable: "EFarmacia",
                        principalColumn: "codigo",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a medicine cascades to its price rows, under the same
                    // EHistorialPrecio restriction as the pharmacy cascade.
                    table.ForeignKey(
                        name: "FK_EPrecioFarmacia_EMedicamento_cod_tfc",
                        column: x => x.cod_tfc,
                        principalTable: "EMedicamento",
                        principalColumn: "cod_tfc",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each Ecarga row records one run, with a total count, a correct count and an
            // erroneous count, plus start and end times. Nothing here enforces that the total
            // equals correct plus erroneous. cod_farmacia and personId are nullable, so a run can
            // be stored without either.
            migrationBuilder.CreateTable(
                name: "Ecarga",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                        .Annotation("Sqlite:Autoincrement", true),
                    nombre_archivo = table.Column<string>(nullable: true),
                    total_registros = table.Column<int>(nullable: false),
                    total_registros_correctos = table.Column<int>(nullable: false),
                    total_registros_erroneos = table.Column<int>(nullable: false),
                    estado_carga = table.Column<string>(nullable: true),
                    fecha_carga_inicio = table.Column<DateTime>(nullable: false),
                    fecha_carga_fin = table.Column<DateTime>(nullable: false),
                    observaciones_carga = table.Column<string>(nullable: true),
                    directorio_archivo = table.Column<string>(nullable: true),
                    fecha_creacion = table.Column<DateTime>(nullable: false),
                    cod_farmacia = table.Column<string>(maxLength: 20, nullable: true),
                    rut_farmacia_carga = table.Column<string>(nullable: true),
                    tipo_accion = table.Column<string>(nullable: true),
                    personId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    // The generated int Id is the parent key for ECargaItems and
                    // ECargaItemFallido.
                    table.PrimaryKey("PK_Ecarga", x => x.Id);
                    // This foreign key uses NoAction, so a pharmacy that any Ecarga row references
                    // cannot be deleted until those rows are removed or their cod_farmacia is set
                    // to null.
                    table.ForeignKey(
                        name: "FK_Ecarga_EFarmacia_cod_farmacia",
                        column: x => x.cod_farmacia,
                        principalTable: "EFarmacia",
                        principalColumn: "codigo");
                    // This foreign key also uses NoAction, so a person that Ecarga rows reference
                    // cannot be deleted while those rows remain.
                    table.ForeignKey(
                        name: "FK_Ecarga_Person_personId",
                        column: x => x.personId,
                        principalTable: "Person",
                        principalColumn: "Id");
                });

            // This join table links people to pharmacies as a many-to-many relation.
            migrationBuilder.CreateTable(
                name: "EPersonFarmacias",
                columns: table => new
                {
                    personId = table.Column<int>(nullable: false),
                    cod_farmacia = table.Column<string>(maxLength: 20, nullable: false)
                },
                constraints: table =>
                {
                    // The key starts with cod_farmacia, so each link exists once, and lookups by
                    // person use IX_EPersonFarmacias_personId instead.
                    table.PrimaryKey("PK_EPersonFarmacias", x => new { x.cod_farmacia, x.personId });
                    // Deleting a pharmacy removes its links to people.
                    table.ForeignKey(
                        name: "FK_EPersonFarmacias_EFarmacia_cod_farmacia",
                        column: x => x.cod_farmacia,
                        principalTable: "EFarmacia",
                        principalColumn: "codigo",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a person removes that person's pharmacy links. The two cascades
                    // start from different tables and run independently.
                    table.ForeignKey(
                        name: "FK_EPersonFarmacias_Person_personId",
                        column: x => x.personId,
                        principalTable: "Person",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each EHistorialPrecio row keeps one past state of a price record. It copies the
            // medicine codes, the price, the unit price and the stock levels, and it can record a
            // person. The pair cod_tfc and cod_farmacia is nullable, and tipo_actualizacion is
            // limited to 2 characters.
            migrationBuilder.CreateTable(
                name: "EHistorialPrecio",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                        .Annotation("Sqlite:Autoincrement", true),
                    cod_tfc = table.Column<string>(maxLength: 32, nullable: true),
                    cod_farmacia = table.Column<string>(maxLength: 20, nullable: true),
                    cod_isp = table.Column<string>(maxLength: 50, nullable: true),
                    cod_gtin = table.Column<string>(maxLength: 50, nullable: true),
                    fecha_actualizacion = table.Column<DateTime>(nullable: false),
                    precio = table.Column<decimal>(nullable: false),
                    precio_unidad = table.Column<decimal>(nullable: false),
                    stock = table.Column<int>(nullable: false),
                    stock_min = table.Column<int>(nullable: false),
                    stock_max = table.Column<int>(nullable: false),
                    tipo_actualizacion = table.Column<string>(maxLength: 2, nullable: true),
                    personId = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    // Each history row gets its own generated Id, so many rows can exist for the
                    // same medicine and pharmacy pair.
                    table.PrimaryKey("PK_EHistorialPrecio", x => x.Id);
                    // This composite foreign key uses NoAction. A price row with history therefore
                    // cannot be deleted, even through a cascade from a pharmacy or medicine. Under
                    // the default match rule, a row with either column null is not checked against
                    // EPrecioFarmacia.
                    table.ForeignKey(
                        name: "FK_EHistorialPrecio_EPrecioFarmacia_cod_tfc_cod_farmacia",
                        columns: x => new { x.cod_tfc, x.cod_farmacia },
                        principalTable: "EPrecioFarmacia",
                        principalColumns: new[] { "cod_tfc", "cod_farmacia" });
                    // With NoAction, a person who appears in the history cannot be deleted while
                    // those rows remain.
                    table.ForeignKey(
                        name: "FK_EHistorialPrecio_Person_personId",
                        column: x => x.personId,
                        principalTable: "Person",
                        principalColumn: "Id");
                });

            // Each row holds one item from an Ecarga run that failed, with desc_error for the
            // reason. Price, stock and code values are kept as text, so a value that never parsed
            // can still be stored.
            migrationBuilder.CreateTable(
                name: "ECargaItemFallido",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                        .Annotation("Sqlite:Autoincrement", true),
                    codigo_tfc = table.Column<string>(nullable: true),
                    codigo_interno = table.Column<string>(nullable: true),
                    nuevo_precio = table.Column<string>(nullable: true),
                    stock_actual = table.Column<string>(nullable: true),
                    codigo_barra = table.Column<string>(nullable: true),
                    descripcion_interna = table.Column<string>(nullable: true),
                    desc_error = table.Column<string>(nullable: true),
                    EcargaId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // EcargaId is required, so every failed item belongs to exactly one Ecarga
                    // row.
                    table.PrimaryKey("PK_ECargaItemFallido", x => x.Id);
                    // Deleting an Ecarga row deletes its failed items.
                    table.ForeignKey(
                        name: "FK_ECargaItemFallido_Ecarga_EcargaId",
                        column: x => x.EcargaId,
                        principalTable: "Ecarga",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table has the same text columns as ECargaItemFallido without desc_error, so an
            // item can be copied between the two tables field by field.
            migrationBuilder.CreateTable(
                name: "ECargaItems",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                        .Annotation("Sqlite:Autoincrement", true),
                    codigo_tfc = table.Column<string>(nullable: true),
                    codigo_interno = table.Column<string>(nullable: true),
                    nuevo_precio = table.Column<string>(nullable: true),
                    stock_actual = table.Column<string>(nullable: true),
                    codigo_barra = table.Column<string>(nullable: true),
                    descripcion_interna = table.Column<string>(nullable: true),
                    EcargaId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // EcargaId is required here too, so every item belongs to exactly one Ecarga
                    // row.
                    table.PrimaryKey("PK_ECargaItems", x => x.Id);
                    // Deleting an Ecarga row deletes its items as well.
                    table.ForeignKey(
                        name: "FK_ECargaItems_Ecarga_EcargaId",
                        column: x => x.EcargaId,
                        principalTable: "Ecarga",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The indexes come last because each one needs its table. Most of them cover a foreign
            // key column that is not the leading column of its table's primary key, so joins and
            // cascade checks on that column do not scan the table.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetRoleClaims_RoleId",
                table: "AspNetRoleClaims",
                column: "RoleId");

            // The unique index is filtered to non-null values. On SQL Server this lets many roles
            // have a null NormalizedName while non-null names stay unique.
            migrationBuilder.CreateIndex(
                name: "RoleNameIndex",
                table: "AspNetRoles",
                column: "NormalizedName",
                unique: true,
                filter: "[NormalizedName] IS NOT NULL");

            // This index lets a user's claims be found, and removed by the cascade, without a
            // table scan.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserClaims_UserId",
                table: "AspNetUserClaims",
                column: "UserId");

            // UserId is not part of the login key, so lookups of a user's logins need this index.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserLogins_UserId",
                table: "AspNetUserLogins",
                column: "UserId");

            // This index covers role-side lookups, which the UserId-first key cannot serve.
            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserRoles_RoleId",
                table: "AspNetUserRoles",
                column: "RoleId");

            // EmailIndex is not unique, so at the database level two users can share a normalized
            // email.
            migrationBuilder.CreateIndex(
                name: "EmailIndex",
                table: "AspNetUsers",
                column: "NormalizedEmail");

            // This index uses the same filtered uniqueness as RoleNameIndex: non-null normalized
            // user names must differ, while any number of rows may hold null.
            migrationBuilder.CreateIndex(
                name: "UserNameIndex",
                table: "AspNetUsers",
                column: "NormalizedUserName",
                unique: true,
                filter: "[NormalizedUserName] IS NOT NULL");

            // This index speeds the NoAction check that runs when a pharmacy delete is attempted.
            migrationBuilder.CreateIndex(
                name: "IX_Ecarga_cod_farmacia",
                table: "Ecarga",
                column: "cod_farmacia");

            // This index serves the same NoAction check when a person delete is attempted.
            migrationBuilder.CreateIndex(
                name: "IX_Ecarga_personId",
                table: "Ecarga",
                column: "personId");

            // These indexes let the cascades from an Ecarga delete find its child rows without a
            // scan.
            migrationBuilder.CreateIndex(
                name: "IX_ECargaItemFallido_EcargaId",
                table: "ECargaItemFallido",
                column: "EcargaId");

            // This is the same cascade support for the items table.
            migrationBuilder.CreateIndex(
                name: "IX_ECargaItems_EcargaId",
                table: "ECargaItems",
                column: "EcargaId");

            // The column order matches the composite foreign key, so the check for a price row
            // delete can seek on both columns.
            migrationBuilder.CreateIndex(
                name: "IX_EHistorialPrecio_cod_tfc_cod_farmacia",
                table: "EHistorialPrecio",
                columns: new[] { "cod_tfc", "cod_farmacia" });

            // This index serves the NoAction check on history rows when a person delete is
            // attempted.
            migrationBuilder.CreateIndex(
                name: "IX_EHistorialPrecio_personId",
                table: "EHistorialPrecio",
                column: "personId");

            // The key starts with cod_farmacia, so person-side lookups need this separate index.
            migrationBuilder.CreateIndex(
                name: "IX_EPersonFarmacias_personId",
                table: "EPersonFarmacias",
                column: "personId");

            // This index covers lookups by pharmacy, since the price key leads with cod_tfc.
            migrationBuilder.CreateIndex(
                name: "IX_EPrecioFarmacia_cod_farmacia",
                table: "EPrecioFarmacia",
                column: "cod_farmacia");

            // userId is nullable and not unique here, so several Person rows can point at the same
            // user.
            migrationBuilder.CreateIndex(
                name: "IX_Person_userId",
                table: "Person",
                column: "userId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down deletes all data in these tables. It drops dependent tables before the tables
            // they reference so that no foreign key blocks a drop. Indexes go with their tables,
            // so no DropIndex calls are needed.
            migrationBuilder.DropTable(
                name: "AspNetRoleClaims");

            migrationBuilder.DropTable(
                name: "AspNetUserClaims");

            migrationBuilder.DropTable(
                name: "AspNetUserLogins");

            migrationBuilder.DropTable(
                name: "AspNetUserRoles");

            migrationBuilder.DropTable(
                name: "AspNetUserTokens");

            migrationBuilder.DropTable(
                name: "EAction");

            migrationBuilder.DropTable(
                name: "EActionRole");

            migrationBuilder.DropTable(
                name: "ECargaItemFallido");

            migrationBuilder.DropTable(
                name: "ECargaItems");

            migrationBuilder.DropTable(
                name: "EDeletedUsers");

            migrationBuilder.DropTable(
                name: "EHistorialPrecio");

            migrationBuilder.DropTable(
                name: "EPersonFarmacias");

            // AspNetRoles can go once AspNetRoleClaims and AspNetUserRoles, its only dependents,
            // have been dropped.
            migrationBuilder.DropTable(
                name: "AspNetRoles");

            // Ecarga comes after ECargaItemFallido and ECargaItems, which both reference it.
            migrationBuilder.DropTable(
                name: "Ecarga");

            // EPrecioFarmacia comes after EHistorialPrecio, whose composite foreign key points at
            // it.
            migrationBuilder.DropTable(
                name: "EPrecioFarmacia");

            // Person comes after Ecarga, EPersonFarmacias and EHistorialPrecio, the three tables
            // that reference it.
            migrationBuilder.DropTable(
                name: "Person");

            // EFarmacia is dropped once EPrecioFarmacia, Ecarga and EPersonFarmacias are gone.
            migrationBuilder.DropTable(
                name: "EFarmacia");

            // EMedicamento is referenced only by EPrecioFarmacia, which has already been dropped.
            migrationBuilder.DropTable(
                name: "EMedicamento");

            // AspNetUsers is dropped last because the Identity child tables and Person all
            // reference it.
            migrationBuilder.DropTable(
                name: "AspNetUsers");
        }
    }
}
