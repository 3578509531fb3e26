namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    using System.Data.Entity;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using Eldatix.TorvaNia.Configuration;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Contracts;
    using Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts;
    using Eldatix.TorvaNia.Stock.DailyUse.Data.Initializers;

    public sealed class DatabaseManagement : IMigratable
    {
        public void DisableMigration()
        {
            // A null initializer means opening the context never creates or migrates the database.
            Database.SetInitializer<DailyUseDbContext>(null);
        }

        public void Migrate()
        {
            // The initializer is registered before the context is created, so the Initialize call
            // below uses it.
            Database.SetInitializer(new StockDailyUseInitializer(true));

                        // Falls back to "TorvaNiaDailyUse" when no SQL connection string is
                        // configured.
                        using (var dailyUseContext = new DailyUseDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaDailyUse"))
            {
                // The timeout should be large enough to allow the whole migration and setup.
                dailyUseContext.Database.CommandTimeout = 180;

                // Trigger creation of the database
                dailyUseContext.Database.CreateIfNotExists();

                // Passing true forces the initializer to run even if it already ran in this app
                // domain.
                new SuspendableSqlAzureExecutionStrategy()
                    .Execute(() => dailyUseContext.Database.Initialize(true));
            }
        }
    }
}
