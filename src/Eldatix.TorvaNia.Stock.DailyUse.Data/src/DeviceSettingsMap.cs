/*
 * Maps device settings to Stock.DeviceSettings. Most behaviour options become NOT NULL columns,
 * while the auto-update time, auto-logout and news feed flags stay nullable.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class DeviceSettingsMap : EntityTypeConfiguration<DeviceSettings>
    {
        public DeviceSettingsMap()
        {
            this.ConfigureAsSyncEntity();

            // Language values are limited to 10 characters in the column.
            this.Property(x => x.Language).HasMaxLength(10);
            this.Property(x => x.PickQuantityType).IsRequired();
            this.Property(x => x.DefaultPickQuantity).IsRequired();
            // IsOptional makes these columns nullable, and EF accepts this only when the
            // properties themselves have nullable types.
            this.Property(x => x.AutoUpdateAtHours).IsOptional();
            this.Property(x => x.AutoUpdateAtMinutes).IsOptional();
            this.Property(x => x.ShouldAutoLogout).IsOptional();
            this.Property(x => x.IsNewsFeedShown).IsOptional();
            this.Property(x => x.RestockSortType).IsRequired();
            this.Property(x => x.DefaultItemView).IsRequired();
            this.Property(x => x.ShowPriceAs).IsRequired();
            this.Property(x => x.ShouldShowCategoryFilter).IsRequired();
            this.Property(x => x.SynchronizationType).IsRequired();
            this.Property(x => x.AllowReturnForOtherDevices).IsRequired();

            this.ToTable("DeviceSettings", "Stock");
        }
    }
}
