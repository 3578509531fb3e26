/*
 * Maps pick lists to the Stock.PickList table, making the name, the three quantity settings and
 * the status non-null columns, while the two dates, the device and the external identifier may be
 * null.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class PickListMap : EntityTypeConfiguration<PickList>
    {
        public PickListMap()
        {
            this.ConfigureAsSyncEntity();

            Property(x => x.ExternalId).HasMaxLength(50);
            Property(x => x.Name).HasMaxLength(100).IsRequired();
            Property(x => x.AllowChangeQuantity).IsRequired();
            Property(x => x.AllowPickMoreThanRequested).IsRequired();
            Property(x => x.FixedQuantities).IsRequired();
            Property(x => x.Status).IsRequired();
            Property(x => x.TargetDate).IsOptional();
            Property(x => x.ActiveTillDate).IsOptional();
            Property(x => x.DeviceId).IsOptional().HasMaxLength(50);

            // CostAllocationSetId is excluded from the model, so it gets no column and is neither
            // saved nor loaded.
            Ignore(x => x.CostAllocationSetId);
            ToTable("PickList", "Stock");
        }
    }
}
