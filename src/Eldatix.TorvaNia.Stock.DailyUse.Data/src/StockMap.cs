/*
 * Maps Stock to Stock.Stock with a required Name and Type, length caps on descriptive and address
 * fields, and relations to devices, an optional central stock and an optional cost allocation set.
 */
using System;
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class StockMap : EntityTypeConfiguration<Stock>
    {
        public StockMap()
        {
            this.ConfigureAsSyncEntity();

            this.Property(x => x.Name).HasMaxLength(100).IsRequired();
            this.Property(x => x.Type).IsRequired();
            this.Property(x => x.Description).HasMaxLength(4000);
            this.Property(x => x.CentralId).HasMaxLength(50);
            // No HasForeignKey is given, so the key column on the device side is chosen by
            // convention.
            this.HasMany(x => x.Devices)
                .WithRequired(x => x.Stock);
            // Self-reference: a stock may point to one central stock, which has no collection back
            // to the stocks that use it.
            this.HasOptional(x => x.CentralStock)
                .WithMany()
                .HasForeignKey(x => x.CentralStockInternalId);
            this.Property(x => x.CostAllocationSetId)
                .IsOptional()
                .HasMaxLength(50);
            // Optional, so CostAllocationSetInternalId may be null; deleting a set that still has
            // stocks is not cascaded.
            this.HasOptional(x => x.CostAllocationSet)
                .WithMany(y => y.Stocks)
                .HasForeignKey(x => x.CostAllocationSetInternalId)
                .WillCascadeOnDelete(false);
            this.Property(x => x.CustomField1).HasMaxLength(400);
            this.Property(x => x.CustomField2).HasMaxLength(400);
            this.Property(x => x.CustomField3).HasMaxLength(400);
            this.Property(x => x.Street).HasMaxLength(100);
            this.Property(x => x.StreetNumber).HasMaxLength(50);
            this.Property(x => x.PostalCode).HasMaxLength(50);
            this.Property(x => x.City).HasMaxLength(100);
            this.Property(x => x.CountryCode).HasMaxLength(2);
            this.Property(x => x.RegionCode).IsOptional().HasMaxLength(50);
            this.ToTable("Stock", "Stock");
        }
    }
}
