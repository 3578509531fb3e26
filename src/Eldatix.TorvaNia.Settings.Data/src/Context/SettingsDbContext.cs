/*
 * Entity Framework context for the settings database. It registers this namespace's mapping
 * classes and applies global filters that hide soft-deleted rows and other customers' rows. When a
 * license provider is supplied, the FeatureFlags setting is rewritten from the license each time
 * that row is loaded. The handler is attached in the constructor and detached in Dispose.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading;
using EntityFramework.DynamicFilters;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Infrastructure.Installation;
using Eldatix.TorvaNia.Licensing.Extensions;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Data.Context
{
    [DbConfigurationType(typeof(EFCustomConfiguration))]
    public class SettingsDbContext : DbContext
    { 
        private readonly ICustomerLicenseProvider _customerLicenseProvider;
        public const string SettingsDbName = "TorvaNiaAdministration"; 
        public const string DailyUseSettingsDbName = "TorvaNiaDailyUse";

        /// <summary>
        /// Without a connection name, "TorvaNiaAdministration" is used.
        /// </summary>
        public SettingsDbContext(ICustomerLicenseProvider customerLicenseProvider = null)
            : this(SettingsDbName, customerLicenseProvider)
        {
        }

        public SettingsDbContext(string nameOrConnectionString, ICustomerLicenseProvider customerLicenseProvider = null)
            : base(nameOrConnectionString)
        {
            // Proxies and lazy loading are enabled, so navigation properties such as a group's
            // setting values load on first access while the context is alive.
            Configuration.ProxyCreationEnabled = true;
            Configuration.LazyLoadingEnabled = true;
            Configuration.AutoDetectChangesEnabled = true;
            _customerLicenseProvider = customerLicenseProvider;
            
            // The handler is subscribed only when a provider exists; without one, FeatureFlags
            // keeps its stored value.
            if(_customerLicenseProvider != null) ((IObjectContextAdapter) this).ObjectContext.ObjectMaterialized += ObjectMaterialized;
        }

        private void ObjectMaterialized(object sender, ObjectMaterializedEventArgs e)
        {
            if (_customerLicenseProvider == null)
            {
                return;
            }

            // Only the setting whose Id is "FeatureFlags" is rewritten; every other materialized
            // entity passes through unchanged.
            if (!(e.Entity is SettingValue settingValue) || settingValue.Id != "FeatureFlags")
            {
                return;
            }

            var license = _customerLicenseProvider.GetLicense();
            // A null license, or one with Missing status, yields an empty string. Otherwise the
            // flags are joined with semicolons, so flags A and B give "A;B".
            settingValue.Value = license == null || license.GetStatus() == Licensing.Data.LicenseStatus.Missing ?
                string.Empty :
                string.Join(";", license.GetFeatureFlags());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ((IObjectContextAdapter) this).ObjectContext.ObjectMaterialized -= ObjectMaterialized;
            }
            
            base.Dispose(disposing);
        }
        
        public DbSet<SettingValue> Settings { get; set; }
        
        public DbSet<SettingGroup> SettingGroups { get; set; }
        
        public DbSet<CustomerSettings> CustomerSettings { get; set; }
        
        
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Tables use the configured names as given instead of pluralized forms.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
            modelBuilder.Configurations.Add(new SettingGroupMap());
            modelBuilder.Configurations.Add(new SettingValueMap());
            modelBuilder.Configurations.Add(new CustomerSettingsMap());
            modelBuilder.Configurations.Add(new AdminPortalPrivilegesMap());
            modelBuilder.Configurations.Add(new GridSettingsMap());

            // These three types are kept out of the model, so no tables are mapped for them.
            modelBuilder.Ignore( new [] { typeof(GeneralSettings),
                                          typeof(DiagnosticsSettings),
                                          typeof(CustomerSettingsGroup)}.ToList());

            // Queries over soft-deletable entities return only rows whose IsDeleted is false.
            modelBuilder.Filter("IsDeleted", (ISoftDeleteEntity d) => d.IsDeleted, false);
            // Each IEntity query is limited to the customer Id of the current thread's principal,
            // which is read when the query runs.
            modelBuilder.Filter("CustomerId", (IEntity d) => d.CustomerId, () => Thread.CurrentPrincipal.GetCustomerId());
        }
    }
}
