/*
 * Maps InventoryItemAssignment to Stock.InventoryItemAssignment and ties each row to exactly one
 * Inventory through a foreign-key column that has no property on the class.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    /// <summary>
    ///     InventoryItemAssignment entity configuration.
    /// </summary>
    public class InventoryItemAssignmentMap : EntityTypeConfiguration<InventoryItemAssignment>
    {
        public InventoryItemAssignmentMap()
        {
            this.ConfigureAsEntity();
            this.Property(x => x.RealQuantity);
            this.Property(x => x.Reason).HasMaxLength(400);
            // SerialNumber can hold up to 4000 characters, while SerialNumbers below is left out
            // of the table.
            this.Property(x => x.SerialNumber).HasMaxLength(4000);
            this.Property(x => x.LotNumber).HasMaxLength(50);
            // Ignored, so changes to SerialNumbers are not saved and are not loaded back.
            this.Ignore(x => x.SerialNumbers);
            this.Property(x => x.ItemLocationAssignmentId).IsRequired().HasMaxLength(50);
            // One-to-zero-or-one link: each assignment needs an Inventory, and an Inventory may
            // have one assignment. MapKey names the hidden column InternalInventoryId. Cascade
            // delete is off, so deleting an Inventory does not remove its assignment.
            this.HasRequired(x => x.Inventory).WithOptional(y => y.InventoryItemAssignment)
                .Map(ca => ca.MapKey("InternalInventoryId"))
                .WillCascadeOnDelete(false);


            this.ToTable("InventoryItemAssignment", "Stock");
        }
    }
}
