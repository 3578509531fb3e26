/*
 * Maps stock locations to Stock.DailyUseStockLocation. Three complex values, Dimension, Scale and
 * Offset, are flattened into prefixed columns. These sit beside the location's own X, Y and Z
 * columns and its storage device and module references.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using System.Data.Entity.ModelConfiguration;

    public class DailyUseStockLocationMap : EntityTypeConfiguration<DailyUseStockLocation>
    {
        public DailyUseStockLocationMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.Name)
                .HasMaxLength(150);

            // Dimension's parts are renamed from EF's default Dimension_X form to DimensionX.
            // Unlike the Scale and Offset parts below, they are not marked IsOptional.
            this.Property(x => x.Dimension.X)
                .HasColumnName("DimensionX");

            this.Property(x => x.Dimension.Y)
                .HasColumnName("DimensionY");

            this.Property(x => x.Dimension.Z)
                .HasColumnName("DimensionZ");

            // These X, Y and Z are the location's own properties, stored in columns named X, Y and
            // Z. They are separate from DimensionX, DimensionY and DimensionZ.
            this.Property(x => x.X)
                .IsOptional();

            this.Property(x => x.Y)
                .IsOptional();

            this.Property(x => x.Z)
                .IsOptional();

            this.Property(x => x.StorageDeviceId)
                .HasMaxLength(50);

            this.Property(x => x.StorageModuleId)
                .HasMaxLength(50);

            this.Property(x => x.IsThrough)
                .IsRequired();

            this.Property(x => x.CreationType)
                .IsOptional();

            // Every Scale and Offset part is optional.
            this.Property(x => x.Scale.X)
                .HasColumnName("ScaleX")
                .IsOptional();

            this.Property(x => x.Scale.Y)
                .HasColumnName("ScaleY")
                .IsOptional();

            this.Property(x => x.Offset.X)
                .HasColumnName("OffsetX")
                .IsOptional();

            this.Property(x => x.Offset.Y)
                .HasColumnName("OffsetY")
                .IsOptional();

            this.ToTable("DailyUseStockLocation", "Stock");
        }
    }
}
