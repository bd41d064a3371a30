using Microsoft.EntityFrameworkCore.Migrations;

namespace SistemaDeFarmaciasAPI.Migrations
{
    /// <summary>
    /// Migracion incial de la BD usando NuGet Package Manager
    /// con update el comando = update-database
    /// </summary>
    public partial class Initial : Migration
    {
    }
}
