/*
 * Migration settings for AccessControlDailyUseDbContext, with automatic migrations off, so only
 * explicit migrations run.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
	public sealed class Configuration : DbMigrationsConfiguration<AccessControlDailyUseDbContext>
	{
		public Configuration()
		{
			AutomaticMigrationsEnabled = false;
			// Migration history rows are matched by this key, so changing it would make existing
			// history count as belonging to another context.
			ContextKey = "Eldatix.TorvaNia.AccessControl.Data.Contexts.AccessControlDailyUseDbContext";
			// In seconds.
			CommandTimeout = 180;
		}

	    protected override void Seed(AccessControlDailyUseDbContext context)
	    {
	    }
	}
}
