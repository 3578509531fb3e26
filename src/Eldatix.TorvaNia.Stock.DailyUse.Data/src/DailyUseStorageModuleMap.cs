/*
 * Maps storage modules to Stock.DailyUseStorageModule. After the shared entity setup, it sets the
 * required text fields and flattens FirstDimension, SecondDimension and
 * DefaultStockLocationDimension into named columns. It also ties each module to a required
 * StorageDeviceId, with an optional ConnectedModuleId.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using System.Data.Entity.ModelConfiguration;

    public class DailyUseStorageModuleMap : EntityTypeConfiguration<DailyUseStorageModule>
    {
        public DailyUseStorageModuleMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.Name)
                .IsRequired()
                .HasMaxLength(100);

            this.Property(x => x.Description)
                .IsOptional()
                .HasMaxLength(1000);

            // Address is required and capped at 12 characters. A longer value fails EF validation
            // on save.
            this.Property(x => x.Address)
                .IsRequired()
                .HasMaxLength(12);

            this.Property(x => x.Order)
                .IsRequired();

            // From and To are strings of up to 10 characters. Each is optional, so either end can
            // be missing independently of the other.
            this.Property(x => x.FirstDimension.From)
                .HasColumnName("FirstDimensionFrom")
                .HasMaxLength(10)
                .IsOptional();

            this.Property(x => x.FirstDimension.To)
                .HasColumnName("FirstDimensionTo")
                .HasMaxLength(10)
                .IsOptional();

            this.Property(x => x.SecondDimension.From)
                .HasColumnName("SecondDimensionFrom")
                .HasMaxLength(10)
                .IsOptional();

            this.Property(x => x.SecondDimension.To)
                .HasColumnName("SecondDimensionTo")
                .HasMaxLength(10)
                .IsOptional();

            // Each axis is renamed from EF's default DefaultStockLocationDimension_X style to a
            // single prefixed column name.
            this.Property(x => x.DefaultStockLocationDimension.X)
                .HasColumnName("DefaultStockLocationDimensionX")
                .IsOptional();

            this.Property(x => x.DefaultStockLocationDimension.Y)
                .HasColumnName("DefaultStockLocationDimensionY")
                .IsOptional();

            this.Property(x => x.DefaultStockLocationDimension.Z)
                .HasColumnName("DefaultStockLocationDimensionZ")
                .IsOptional();

            this.Property(x => x.IsControlled)
                .IsRequired();

            this.Property(x => x.StorageDeviceId)
                .HasMaxLength(50)
                .IsRequired();

            // Only StorageDeviceId is mandatory. ConnectedModuleId may be null for a module with
            // no connection.
            this.Property(x => x.ConnectedModuleId)
                .HasMaxLength(50)
                .IsOptional();

            this.ToTable("DailyUseStorageModule", "Stock");
        }
    }
}
