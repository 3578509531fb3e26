/*
 * Maps the daily-use item action entity onto the Stock.DailyUseItemAction table for Entity
 * Framework 6. The constructor first applies the shared entity setup, then adds per-column rules:
 * required flags, string lengths, decimal precision, and flat column names for the Units complex
 * type.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using Eldatix.TorvaNia.Stock.Lookups;
    using System.Data.Entity.ModelConfiguration;

    public class DailyUseItemActionMap : EntityTypeConfiguration<DailyUseItemAction>
    {
        public DailyUseItemActionMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.LinkedEntityVersion).IsRequired();

            // HasMaxLength bounds each string column. IsRequired makes ItemActionListId and ItemId
            // non-null, while DeviceId and DeviceName lack it and stay nullable, since strings are
            // nullable by convention.
            this.Property(x => x.ItemActionListId)
                .HasMaxLength(50)
                .IsRequired();

            this.Property(x => x.ItemId)
                .HasMaxLength(50)
                .IsRequired();

            this.Property(x => x.DeviceId)
                .HasMaxLength(50);

            this.Property(x => x.DeviceName)
                .HasMaxLength(100);

            this.Property(x => x.SerialNumber)
                .HasMaxLength(50)
                .IsOptional();

            this.Property(x => x.TotalQuantity).IsRequired();

            // Properties registered with no facets keep the column type and nullability that EF
            // conventions give their CLR types.
            this.Property(x => x.AvailableQuantity);

            this.Property(x => x.RestockedQuantity);

            this.Property(x => x.ReceivedQuantity);

            this.Property(x => x.NotReceivedQuantity);

            // Precision 36 with scale 18 leaves 36 − 18 = 18 digits before the decimal point and
            // 18 after it.
            this.Property(x => x.TotalPrice)
                .HasPrecision(36, 18);

            this.Property(x => x.PurchaseTotalPrice)
                .HasPrecision(36, 18)
                .IsOptional();

            this.Property(x => x.PurchaseTotalGrossPrice)
                .HasPrecision(36, 18)
                .IsOptional();

            // Without HasColumnName, EF would name this complex-type column Units_DispenseUnit.
            // The explicit name drops that prefix, so all four Units values are stored as plain
            // columns.
            this.Property(x => x.Units.DispenseUnit)
                .HasColumnName("DispenseUnit");

            this.Property(x => x.Units.DispenseUnitRatio)
                .HasColumnName("DispenseUnitRatio");

            this.Property(x => x.Units.PurchaseUnit)
                .HasColumnName("PurchaseUnit");

            this.Property(x => x.Units.PurchaseUnitRatio)
                .HasColumnName("PurchaseUnitRatio");

            this.Property(x => x.Rule)
                .IsOptional();

            this.Property(x => x.LineNumber)
                .IsOptional();

            this.ToTable("DailyUseItemAction", "Stock");
        }
    }
}
