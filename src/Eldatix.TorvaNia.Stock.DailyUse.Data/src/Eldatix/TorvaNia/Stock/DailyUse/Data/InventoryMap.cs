/*
 * Maps Inventory to Stock.Inventory, requiring a linked Device through InternalDeviceId and an
 * item-location assignment id.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    /// <summary>
    ///     Inventory entity configuration.
    /// </summary>
    public class InventoryMap : EntityTypeConfiguration<Inventory>
    {
        public InventoryMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.UserName);
            this.Property(x => x.ExpectedQuantity);
            // TransactionId may be null, but a value longer than 50 characters fails validation on
            // save.
            this.Property(x => x.TransactionId).IsOptional().HasMaxLength(50);
            this.Property(x => x.Type).IsRequired();
            // WithMany() without an argument means Device exposes no collection back to its
            // inventories; the foreign key is the InternalDeviceId property.
            this.HasRequired(x => x.Device).WithMany().HasForeignKey(x => x.InternalDeviceId);
            this.Property(x => x.ItemLocationAssignmentId).IsRequired().HasMaxLength(50);

            this.ToTable("Inventory", "Stock");
        }
    }
}
