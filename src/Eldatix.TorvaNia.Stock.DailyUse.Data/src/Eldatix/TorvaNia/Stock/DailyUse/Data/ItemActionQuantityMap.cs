/*
 * Maps ItemActionQuantity to Stock.ItemActionQuantity. The shared entity setup comes first, then
 * the quantity columns with their default conventions, the three price columns, which are optional
 * decimals, and the required flags and ids.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    /// <summary>
    /// ItemActionQuantity entity mapping.
    /// </summary>
    public class ItemActionQuantityMap : EntityTypeConfiguration<ItemActionQuantity>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ItemActionQuantityMap"/> class.
        /// </summary>
        public ItemActionQuantityMap()
        {
            this.ConfigureAsEntity();

            // LinkedEntityVersion is NOT NULL.
            this.Property(x => x.LinkedEntityVersion).IsRequired();
            this.Property(x => x.SerialNumber).HasMaxLength(100);
            // The quantity properties are listed without extra rules, so Entity Framework
            // conventions decide their column types and nullability.
            this.Property(x => x.AvailableQuantity);
            this.Property(x => x.RestockedQuantity);
            this.Property(x => x.ReceivedQuantity);
            this.Property(x => x.NotReceivedQuantity);
            this.Property(x => x.ItemActionId).HasMaxLength(50).IsRequired();
            this.Property(x => x.TotalQuantity);
            // HasPrecision(36, 18) gives decimal(36,18): up to 18 digits before and 18 after the
            // decimal point. IsOptional lets each price be null.
            this.Property(x => x.TotalPrice).HasPrecision(36, 18).IsOptional();
            this.Property(x => x.PurchaseTotalPrice).HasPrecision(36, 18).IsOptional();
            this.Property(x => x.PurchaseTotalGrossPrice).HasPrecision(36, 18).IsOptional();
            // PendingSynchronization is required, so the column does not accept null.
            this.Property(x => x.PendingSynchronization).IsRequired();

            this.ToTable("ItemActionQuantity", "Stock");
        }
    }
}
