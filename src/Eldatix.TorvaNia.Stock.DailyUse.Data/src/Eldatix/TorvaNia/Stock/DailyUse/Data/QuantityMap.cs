/*
 * Maps item location quantities to Stock.ItemLocationQuantity, with each row linked to a required
 * item location assignment.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    using System.Data.Entity.ModelConfiguration;

    using Eldatix.TorvaNia.Infrastructure.EntityFramework;

    public class QuantityMap : EntityTypeConfiguration<ItemLocationQuantity>
    {
        public QuantityMap()
        {
            this.ConfigureAsEntity();

            Property(x => x.LinkedEntityVersion).IsRequired();
            Property(x => x.ItemLocationAssignmentId);

            Property(x => x.Quantity);

            // The foreign key is the internal id, not ItemLocationAssignmentId, which is mapped
            // above as a plain column.
            HasRequired(x => x.ItemLocationAssignment).WithMany().HasForeignKey(x => x.ItemLocationAssignmentInternalId);

            ToTable("ItemLocationQuantity", "Stock");
        }
    }
}
