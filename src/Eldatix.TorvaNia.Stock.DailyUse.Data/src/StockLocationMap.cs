/*
 * Maps StockLocation to Stock.StockLocation, placing each location in a required StorageDevice and
 * optionally a StorageModule, and giving it its ItemQuantitySettings. Size, scale and offset are
 * flattened from complex properties into named columns, and the grid position X, Y, Z may be
 * empty.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class StockLocationMap : EntityTypeConfiguration<StockLocation>
    {
        public StockLocationMap()
        {
            this.ConfigureAsSyncEntity();
            // StorageDeviceMap configures this same relation from the device side with the same
            // foreign key, so both must be changed together or the two configurations conflict.
            this.HasRequired(x => x.StorageDevice)
                .WithMany(x => x.StockLocations)
                .HasForeignKey(x => x.StorageDeviceInternalId);
            this.HasOptional(x => x.StorageModule)
                .WithMany(x => x.StockLocations)
                .HasForeignKey(x => x.StorageModuleInternalId);
            this.HasMany(x => x.ItemQuantitySettings)
                .WithRequired(x => x.Location)
                .HasForeignKey(x => x.LocationInternalId);
            this.Property(x => x.Name)
                .HasMaxLength(150);
            // DisplayName gets no column and is neither saved nor loaded.
            this.Ignore(x => x.DisplayName);
            // Without HasColumnName the complex-property convention would name this column
            // Dimension_X; here it becomes DimensionX.
            this.Property(x => x.Dimension.X)
                .HasColumnName("DimensionX");
            this.Property(x => x.Dimension.Y)
                .HasColumnName("DimensionY");
            this.Property(x => x.Dimension.Z)
                .HasColumnName("DimensionZ");
            this.Property(x => x.X).IsOptional();
            this.Property(x => x.Y).IsOptional();
            this.Property(x => x.Z).IsOptional();
            this.Property(x => x.StorageDeviceId)
                .HasMaxLength(50);
            this.Property(x => x.StorageModuleId)
                .HasMaxLength(50);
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
            this.Property(x => x.CreationType)
                .IsOptional();
            this.ToTable("StockLocation", "Stock");
        }
    }
}
