/*
 * Entity Framework context for the daily-use access control database, exposing users, user groups
 * and customer settings views. The model is built in OnModelCreating from explicit map classes,
 * with singular table names. A dynamic filter limits every IEntity query to the customer id of the
 * current thread's principal. That principal must be set before queries run. The derived
 * AccessControlDailyUseDbContext adds a soft-delete filter on top.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.ImportExport;
using Eldatix.TorvaNia.AccessControl.DailyUse.Data;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using EntityFramework.DynamicFilters;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Threading;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
	[DbConfigurationType(typeof(EFCustomConfiguration))]
	public class AccessControlDailyUseSynchronizationDbContext : DbContextBase, IAccessControlDailyUseSynchronizationDbContext
	{
		/// <summary>
		/// Connection name or string used by the parameterless constructors here and in the derived
		/// context.
		/// </summary>
		public const string AccessControlDbName = "TorvaNiaDailyUse";

		public DbSet<UserView> Users { get; set; }
		public DbSet<UserGroupView> UserGroups { get; set; }
		public DbSet<CustomerSettingsView> CustomerSettings { get; set; }

        public AccessControlDailyUseSynchronizationDbContext() : this(AccessControlDbName)
		{

		}

		public AccessControlDailyUseSynchronizationDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
		{
			// Proxy creation & Lazy loading must be turned on! 
			// If not, Entity Framework will not understand derived entity types.
			// Details: https://msdn.microsoft.com/en-us/data/jj592886.aspx#note_1
			Configuration.ProxyCreationEnabled = true;
			Configuration.LazyLoadingEnabled = true;
			// Changes to tracked entities are then found by SaveChanges without calling
			// DetectChanges by hand.
			Configuration.AutoDetectChangesEnabled = true;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // With this convention removed, an entity that has no ToTable call maps to a table
            // named after its singular class name.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();

            modelBuilder.Configurations.Add(new UserGroupViewMap());
            modelBuilder.Configurations.Add(new AccessPermissionViewMap());
            modelBuilder.Configurations.Add(new UserViewMap());
            modelBuilder.Configurations.Add(new UserKeyMap());
            // ImportExportUserKey is left out of the model, so Entity Framework creates no table
            // or column for it.
            modelBuilder.Ignore<ImportExportUserKey>();
            modelBuilder.Configurations.Add(new CustomerSettingsViewMap());
            modelBuilder.Configurations.Add(new DailyUseUserKeyMap());
            modelBuilder.Configurations.Add(new OneTimeCredentialMap());
            modelBuilder.Configurations.Add(new SettingsViewMap());

            // The delegate reads the customer id each time a query runs, not once at model build.
            // Rows whose CustomerId differs from that value are left out.
            modelBuilder.Filter<IEntity, int?>("CustomerId", d => d.CustomerId, () => Thread.CurrentPrincipal.GetCustomerId());
        }
    }
}
