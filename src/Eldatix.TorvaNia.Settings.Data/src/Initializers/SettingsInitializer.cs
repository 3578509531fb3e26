/*
 * Initializer that migrates the settings database to the latest migration in
 * SettingsDbContextMigrationsConfiguration; useSuppliedContext is passed unchanged to the base
 * class.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Settings.Data.Context;

namespace Eldatix.TorvaNia.Settings.Data.Initializers
{
    public class SettingsInitializer : MigrateDatabaseToLatestVersion<SettingsDbContext, SettingsDbContextMigrationsConfiguration>
    {
        public SettingsInitializer(bool useSuppliedContext) : base(useSuppliedContext)
        {
        }
    }
}
