/*
 * Maps ManufacturerSettings to Stock.ManufacturerSettings, adding the shared sync-entity setup and
 * length caps for two optional strings.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    /// <summary>
    ///     ManufacturerSettings entity configuration.
    /// </summary>
    public class ManufacturerSettingsMap : EntityTypeConfiguration<ManufacturerSettings>
    {
        public ManufacturerSettingsMap()
        {
            this.ConfigureAsSyncEntity();
            // Only lengths are set here, so nullability of Name and ManufacturerId follows the
            // defaults.
            this.Property(x => x.Name).HasMaxLength(100);
            this.Property(x => x.ManufacturerId).HasMaxLength(50);

            this.ToTable("ManufacturerSettings", "Stock");
        }
    }
}
