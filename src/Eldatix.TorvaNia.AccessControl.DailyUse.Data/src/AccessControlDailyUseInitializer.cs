/*
 * Database initializer that migrates AccessControlDailyUseDbContext to its latest migration under
 * Configuration, passing useSuppliedContext through.
 */
using System.Data.Entity;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
	public class AccessControlDailyUseInitializer : MigrateDatabaseToLatestVersion<AccessControlDailyUseDbContext, Configuration>
	{
        public AccessControlDailyUseInitializer(bool useSuppliedContext) : base(useSuppliedContext)
		{
		}
	}
}
