/*
 * Maps individual item actions to Stock.ItemAction: quantities, optional prices at high decimal
 * precision, unit data flattened from a nested type, and optional line details. The link back to
 * the owning list is set up from the list side in the item action list mapping.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class ItemActionMap : EntityTypeConfiguration<ItemAction>
    {
        public ItemActionMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.ItemActionListId).HasMaxLength(50).IsRequired();
            this.Property(x => x.ItemId).HasMaxLength(50).IsRequired();
            this.Property(x => x.DeviceId).HasMaxLength(50);
            this.Property(x => x.DeviceName).HasMaxLength(100);
            this.Property(x => x.SerialNumber).HasMaxLength(50).IsOptional();
            this.Property(x => x.TotalQuantity).IsRequired();
            this.Property(x => x.AvailableQuantity);
            this.Property(x => x.RestockedQuantity);
            this.Property(x => x.ReceivedQuantity);
            this.Property(x => x.NotReceivedQuantity);
            // Precision 36 with scale 18 gives decimal(36,18), which holds up to 18 digits before
            // the point and 18 after; for example, 12.5 is stored as 12.500000000000000000.
            this.Property(x => x.TotalPrice).HasPrecision(36, 18).IsOptional();
            this.Property(x => x.PurchaseTotalPrice).HasPrecision(36, 18).IsOptional();
            this.Property(x => x.PurchaseTotalGrossPrice).HasPrecision(36, 18).IsOptional();
            // Explicit column names drop the prefix EF would otherwise add to complex-type
            // members, such as Units_DispenseUnit.
            this.Property(x => x.Units.DispenseUnit).HasColumnName("DispenseUnit");
            this.Property(x => x.Units.DispenseUnitRatio).HasColumnName("DispenseUnitRatio");
            this.Property(x => x.Units.PurchaseUnit).HasColumnName("PurchaseUnit");
            this.Property(x => x.Units.PurchaseUnitRatio).HasColumnName("PurchaseUnitRatio");
            this.Property(x => x.Rule).IsOptional();
            this.Property(x => x.LineReference).HasMaxLength(400).IsOptional();
            this.Property(x => x.LineNumber).IsOptional();
            this.Property(x => x.RequestedDeliveryDate).IsOptional();

            ToTable("ItemAction", "Stock");
        }
    }
}
