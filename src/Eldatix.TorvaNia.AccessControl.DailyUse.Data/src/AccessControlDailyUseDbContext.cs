/*
 * Extends the synchronization context with a soft-delete rule: after the base model and its
 * customer filter are built, rows of any ISoftDeleteEntity whose IsDeleted is true are hidden from
 * queries.
 */
using System.Data.Entity;
using EntityFramework.DynamicFilters;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
	[DbConfigurationType(typeof(EFCustomConfiguration))]
	public class AccessControlDailyUseDbContext : AccessControlDailyUseSynchronizationDbContext
	{
		public AccessControlDailyUseDbContext() : this(AccessControlDbName)
		{

		}

		public AccessControlDailyUseDbContext(string nameOrConnectionString)
			: base(nameOrConnectionString)
		{

		}

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base call must come first so every mapping and the CustomerId filter exist
            // before the IsDeleted filter is added.
            base.OnModelCreating(modelBuilder);
            modelBuilder.Filter<ISoftDeleteEntity, bool>("IsDeleted", d => d.IsDeleted, false);
        }
    }
}
