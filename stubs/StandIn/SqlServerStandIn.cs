// Stand-in for Microsoft.EntityFrameworkCore.SqlServer: UseSqlServer hands the connection string on to SQLite.
namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerStandInExtensions
    {
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString)
            => optionsBuilder.UseSqlite(connectionString);
    }
}
