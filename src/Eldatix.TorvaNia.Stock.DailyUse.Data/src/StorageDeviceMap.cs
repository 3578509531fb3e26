/*
 * Maps StorageDevice to Stock.StorageDevice: name, network and hardware details, tray and
 * dimension ranges flattened from complex properties into named columns, and one-to-many links to
 * storage modules and stock locations. Several members are ignored and never stored.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class StorageDeviceMap : EntityTypeConfiguration<StorageDevice>
    {
        public StorageDeviceMap()
        {
            this.ConfigureAsSyncEntity();
            this.Property(x => x.Name).HasMaxLength(100).IsRequired();
            // Status, CommunicationPort and Capabilities are listed without facets, so their
            // columns follow conventions only.
            this.Property(x => x.Status);
            this.Property(x => x.Manufacturer)
                .HasMaxLength(50);
            this.Property(x => x.CommunicationPort);
            this.Property(x => x.IPAddress).HasMaxLength(30);
            this.Property(x => x.SerialNumber).HasMaxLength(50);
            this.Property(x => x.OpeningAddress).HasMaxLength(50);
            // The range type's From and To are reused here as width and height, giving the columns
            // TrayWidth and TrayHeight.
            this.Property(x => x.TrayDimensions.From).HasColumnName("TrayWidth");
            this.Property(x => x.TrayDimensions.To).HasColumnName("TrayHeight");
            this.Property(x => x.DeviceType)
                .IsRequired();
            // Ignored members get no column, so any value set on them is lost after a save and
            // reload.
            this.Ignore(x => x.NumberOfTrays);
            this.Ignore(x => x.NumberOfLocations);
            // Each range bound is a string capped at 10 characters, stored as FirstDimensionFrom,
            // FirstDimensionTo and so on for the second and third dimensions.
            this.Property(x => x.FirstDimension.From)
                .HasColumnName("FirstDimensionFrom")
                .HasMaxLength(10);
            this.Property(x => x.FirstDimension.To)
                .HasColumnName("FirstDimensionTo")
                .HasMaxLength(10);
            this.Property(x => x.SecondDimension.From)
                .HasColumnName("SecondDimensionFrom")
                .HasMaxLength(10);
            this.Property(x => x.SecondDimension.To)
                .HasColumnName("SecondDimensionTo")
                .HasMaxLength(10);
            this.Property(x => x.ThirdDimension.From)
                .HasColumnName("ThirdDimensionFrom")
                .HasMaxLength(10);
            this.Property(x => x.ThirdDimension.To)
                .HasColumnName("ThirdDimensionTo")
                .HasMaxLength(10);
            this.Property(x => x.DefaultStockLocationDimension.X)
                .HasColumnName("DefaultStockLocationDimensionX");
            this.Property(x => x.DefaultStockLocationDimension.Y)
                .HasColumnName("DefaultStockLocationDimensionY");
            this.Property(x => x.DefaultStockLocationDimension.Z)
                .HasColumnName("DefaultStockLocationDimensionZ");
            this.Property(x => x.Capabilities);
            this.HasMany(x => x.StorageModules)
                .WithRequired(x => x.StorageDevice)
                .HasForeignKey(x => x.StorageDeviceInternalId);
            // This is the same relation and foreign key as in StockLocationMap; keep both sides in
            // step.
            this.HasMany(x => x.StockLocations)
                .WithRequired(x => x.StorageDevice)
                .HasForeignKey(x => x.StorageDeviceInternalId);
            this.Property(x => x.DeviceId).HasMaxLength(50);
            this.Ignore(x => x.ConfigurationFile);
            // Optional, so the column allows null.
            this.Property(x => x.TrayGridSize)
                .IsOptional();
            this.ToTable("StorageDevice", "Stock");
        }
    }
}
