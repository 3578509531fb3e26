/*
 * Maps devices to Stock.Device and sets up their relationships: each device belongs to one stock,
 * owns many storage devices, may have one settings row and one information row, and may point to a
 * cost allocation set.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class DeviceMap : EntityTypeConfiguration<Device>
    {
        public DeviceMap()
        {
            this.ConfigureAsSyncEntity();

            this.Property(x => x.Name).HasMaxLength(100).IsRequired();
            this.Property(x => x.Description).HasMaxLength(400);
            this.Property(x => x.PhysicalLocation).HasMaxLength(400);
            this.Property(x => x.ContactPerson).HasMaxLength(400);
            this.Property(x => x.DeviceAdministrator).HasMaxLength(50);

            
            this.HasMany(x => x.StorageDevices).WithRequired(x => x.Device).HasForeignKey(x => x.DeviceInternalId);
            this.HasRequired(x => x.Stock).WithMany(x=>x.Devices).HasForeignKey(x => x.StockInternalId);
            // MapKey puts the foreign key in a DeviceInternalId column of the dependent table with
            // no matching property on the class, so the link is set only through the navigation
            // properties.
            this.HasOptional(x => x.DeviceSettings).WithRequired(x => x.Device).Map(x => x.MapKey("DeviceInternalId"));
            this.HasOptional(x => x.DeviceInformation).WithRequired(x => x.Device).Map(x => x.MapKey("DeviceInternalId"));

            this.Property(x => x.CostAllocationSetId).IsOptional().HasMaxLength(50);
            // Cascade delete is off, so deleting a cost allocation set does not remove its devices
            // through the database.
            this.HasOptional(x => x.CostAllocationSet)
                .WithMany(y => y.Devices)
                .HasForeignKey(x => x.CostAllocationSetInternalId)
                .WillCascadeOnDelete(false);

            this.Property(x => x.StockId).HasMaxLength(50).IsRequired();

            this.Property(x => x.OverrideStockCostAllocationSet).IsRequired();

            ToTable("Device", "Stock");
        }
    }
}
