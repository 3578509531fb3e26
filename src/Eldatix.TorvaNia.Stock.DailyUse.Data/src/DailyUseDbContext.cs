/*
 * Defines the daily use context, which adds a soft-delete filter to the model that its base class
 * builds.
 */
using System.Data.Entity;
using EntityFramework.DynamicFilters;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Security;

using Simple.OData.Client;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{

    [DbConfigurationType(typeof(EFCustomConfiguration))]
    public class DailyUseDbContext : DailyUseSynchronizationDbContext
    {
        public DailyUseDbContext()
        {
        }

        public DailyUseDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }
        
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Through EntityFramework.DynamicFilters, queries over ISoftDeleteEntity types return
            // only rows whose IsDeleted equals false, unless the filter named IsDeleted is turned
            // off.
            modelBuilder.Filter("IsDeleted", (ISoftDeleteEntity d) => d.IsDeleted, false);
        }
    }
}
