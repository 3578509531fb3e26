/*
 * Maps the item-to-device assignment entity to Stock.DailyUseItemDeviceAssignment, applying the
 * shared entity setup and then the column rules.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using System.Data.Entity.ModelConfiguration;

    public class DailyUseItemDeviceAssignmentMap : EntityTypeConfiguration<DailyUseItemDeviceAssignment>
    {
        public DailyUseItemDeviceAssignmentMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.LinkedEntityVersion).IsRequired();

            // This column is limited to 400 characters and, without IsRequired, is nullable like
            // any string.
            this.Property(x => x.ServiceAddonInformation)
                .HasMaxLength(400);

            // These four properties carry no facets, so their column types and nullability follow
            // EF conventions for their CLR types.
            this.Property(x => x.MinQuantity);

            this.Property(x => x.MaxQuantity);

            this.Property(x => x.OrderPoint);

            this.Property(x => x.IsConsignment);

            this.Property(x => x.ItemId)
                .HasMaxLength(50);

            this.Property(x => x.DeviceId)
                .HasMaxLength(50);

            this.Property(x => x.PendingSynchronization).IsRequired();

            this.ToTable("DailyUseItemDeviceAssignment", "Stock");
        }
    }
}
