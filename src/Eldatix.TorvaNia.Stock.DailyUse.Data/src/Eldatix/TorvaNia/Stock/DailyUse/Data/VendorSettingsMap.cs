/*
 * Maps per-vendor settings to Stock.VendorSettings as a sync entity, requiring name, vendor id and
 * the overstock flag.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    using System.Data.Entity.ModelConfiguration;

    using Eldatix.TorvaNia.Domain.Model.Lookups;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;

    public class VendorSettingsMap : EntityTypeConfiguration<VendorSettings>
    {
        public VendorSettingsMap()
        {
            this.ConfigureAsSyncEntity();

            Property(x => x.Name).IsRequired().HasMaxLength(100);
            Property(x => x.VendorId).IsRequired().HasMaxLength(100);
            Property(x => x.IsRestockWithoutOrderAllowed);
            Property(x => x.IsInternal);
            Property(x => x.AllowOverstockOfNonQuotedItems).IsRequired();
            Property(x => x.Currency).IsOptional();
            // Currency ratios are stored as decimal(36,18), allowing 18 integer and 18 fractional
            // digits so that a value such as 1.2345 is kept exactly; both may be null.
            Property(x => x.CurrencyRationFrom).HasPrecision(36, 18).IsOptional();
            Property(x => x.CurrencyRationTo).HasPrecision(36, 18).IsOptional();
            Property(x => x.CurrencyPosition).IsOptional();

            ToTable("VendorSettings", "Stock");
        }
    }
}
