/*
 * Maps item action lists to Stock.ItemActionList with a header of stock, device and vendor ids and
 * names, and sets up the one-to-many link to the actions each list contains.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class ItemActionListMap : EntityTypeConfiguration<ItemActionList>
    {
        public ItemActionListMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.ItemActionListId).HasMaxLength(50);
            this.Property(x => x.Type).IsRequired();
            this.Property(x => x.VendorId).HasMaxLength(50);
            this.Property(x => x.DeviceId).HasMaxLength(50);
            // Only the stock id and name are required here. The device and vendor columns stay
            // nullable, so a list can be stored without them.
            this.Property(x => x.StockId).HasMaxLength(50).IsRequired();
            this.Property(x => x.DeviceName).HasMaxLength(100);
            this.Property(x => x.StockName).HasMaxLength(100).IsRequired();
            this.Property(x => x.VendorName).HasMaxLength(100);
            this.Property(x => x.Reference).HasMaxLength(400);
            this.Property(x => x.IsActive).IsRequired();

            this.HasMany(x => x.Actions)
                .WithRequired(x => x.List)
                .HasForeignKey(x => x.ItemActionListInternalId);

            ToTable("ItemActionList", "Stock");
        }
    }
}
