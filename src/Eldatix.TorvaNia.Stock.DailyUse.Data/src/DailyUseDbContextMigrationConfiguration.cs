/*
 * Sets how Entity Framework migrations run for DailyUseDbContext.
 */
using System.Data.Entity.Migrations;
using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public sealed class DailyUseDbContextMigrationConfiguration : DbMigrationsConfiguration<DailyUseDbContext>
    {
        public DailyUseDbContextMigrationConfiguration()
        {
            // With automatic migrations off, each model change needs an explicit migration before
            // the database schema can follow it.
            AutomaticMigrationsEnabled = false;
            // This gives "Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts.DailyUseDbContext",
            // which keys this context's migration history.
            ContextKey = string.Join(".", typeof(DailyUseDbContext).Namespace, typeof(DailyUseDbContext).Name);
            // Each migration command may run for up to 180 seconds before it times out.
            CommandTimeout = 180;
        }
    }
}
