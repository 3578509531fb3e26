/*
 * Maps serialized item instances to the Stock.SerializedItemInstance table, where each instance
 * must belong to one item and may sit at one stock location, and carries a required serial number
 * and status plus many optional dates and usage counters.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class SerializedItemInstanceMap : EntityTypeConfiguration<SerializedItemInstance>
    {
        public SerializedItemInstanceMap()
        {
            this.ConfigureAsSyncEntity();

            // Every instance must reference an item through ItemInternalId.
            this.HasRequired(x => x.Item).WithMany(x => x.SerializedItems).HasForeignKey(x => x.ItemInternalId);
            // This link is optional, so StockLocationInternalId may be null, as StockLocationId
            // below may be too.
            this.HasOptional(x => x.Location).WithMany(x => x.SerializedItems).HasForeignKey(x => x.StockLocationInternalId);

            Property(x => x.ItemId).IsRequired().HasMaxLength(50);
            Property(x => x.StockLocationId).IsOptional().HasMaxLength(50);
            Property(x => x.SerialNumber).HasMaxLength(50).IsRequired();
            Property(x => x.InstanceStatus).IsRequired();
            Property(x => x.DueDate).IsOptional();
            Property(x => x.AutoScrapDate).IsOptional();
            Property(x => x.TargetServiceDate).IsOptional();
            Property(x => x.LastService).IsOptional();
            Property(x => x.LastCalibration).IsOptional();
            Property(x => x.TimeFirstUse).IsOptional();
            Property(x => x.NumberOfTimesUsed).IsOptional();
            Property(x => x.PickedSeconds).IsOptional();
            Property(x => x.ToolLifeConsumed).IsOptional();
            // IsLocked has no required or optional setting, so its nullability follows its CLR
            // type.
            Property(x => x.IsLocked);
            Property(x => x.LastPick).IsOptional();
            Property(x => x.LotNumber).IsOptional().HasMaxLength(50);
            ToTable("SerializedItemInstance", "Stock");
        }
    }
}
