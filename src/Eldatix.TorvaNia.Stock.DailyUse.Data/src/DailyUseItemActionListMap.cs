/*
 * Configures how Entity Framework stores item action lists in Stock.DailyUseItemActionList, each
 * with a required linked entity version, type, stock id, stock name and active flag, and optional
 * vendor, device, reference and list ids.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class DailyUseItemActionListMap : EntityTypeConfiguration<DailyUseItemActionList>
    {
        #region ctor

        public DailyUseItemActionListMap()
        {
            // Uses ConfigureAsEntity rather than the sync setup, like DailyUseCodeEntityMap.
            this.ConfigureAsEntity();

            // Properties
            Property(x => x.LinkedEntityVersion)
                .IsRequired();

            Property(x => x.ItemActionListId)
                .HasMaxLength(50);

            Property(x => x.Type)
                .IsRequired();

            Property(x => x.VendorId)
                .HasMaxLength(50);

            Property(x => x.DeviceId)
                .HasMaxLength(50);

            // StockId and StockName are the only required strings; the vendor and device id and
            // name columns may be null.
            Property(x => x.StockId)
                .HasMaxLength(50)
                .IsRequired();

            Property(x => x.DeviceName)
                .HasMaxLength(100);

            Property(x => x.StockName)
                .HasMaxLength(100)
                .IsRequired();

            Property(x => x.VendorName)
                .HasMaxLength(100);

            Property(x => x.Reference)
                .HasMaxLength(400);

            Property(x => x.IsActive)
                .IsRequired();

            // Table & Column Mappings
            ToTable("DailyUseItemActionList", "Stock");
        }
        #endregion
    }


}
