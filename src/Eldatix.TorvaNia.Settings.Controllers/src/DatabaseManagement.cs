/*
 * Controls Entity Framework initialization of SettingsDbContext. DisableMigration removes the
 * initializer so no schema work runs on first use. Migrate installs SettingsInitializer, creates
 * the database if it is absent, and forces initialization through a
 * SuspendableSqlAzureExecutionStrategy.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Infrastructure.EntityFramework.Contracts;
using Eldatix.TorvaNia.Settings.Data.Context;
using Eldatix.TorvaNia.Settings.Data.Initializers;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public sealed class DatabaseManagement : IMigratable
    {
        public void DisableMigration()
        {
            Database.SetInitializer<SettingsDbContext>(null);
        }

        public void Migrate()
        {
            // Must be set before the context below is created and initialized, because Initialize
            // uses the initializer registered for this context type.
            Database.SetInitializer(new SettingsInitializer(true));

            // Falls back to the string "TorvaNiaAdministration" when no SQL connection string is
            // configured.
            using (var settingsCtx = new SettingsDbContext(ConnectivitySettings.Instance.SqlConnectionString ?? "TorvaNiaAdministration", null))
            {
                // The 180-second command timeout covers the schema work that follows.
                settingsCtx.Database.CommandTimeout = 180;
                settingsCtx.Database.CreateIfNotExists();
                // Initialize(true) runs the initializer even if it has already run in this app
                // domain.
                new SuspendableSqlAzureExecutionStrategy().Execute(() => settingsCtx.Database.Initialize(true));
            }
        }
    }
}
