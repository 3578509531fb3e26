/*
 * Database initializer that migrates the DailyUse context's database to the latest migration,
 * passing useSuppliedContext straight to the Entity Framework base class.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Initializers
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    using Contexts;

    public class StockDailyUseInitializer : MigrateDatabaseToLatestVersion<DailyUseDbContext, DailyUseDbContextMigrationConfiguration>
    {
        public StockDailyUseInitializer(bool useSuppliedContext)
            : base(useSuppliedContext)
        {
        }
    }
}
