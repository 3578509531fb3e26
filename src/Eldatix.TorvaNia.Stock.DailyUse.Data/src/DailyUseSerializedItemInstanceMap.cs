/*
 * Maps the serialized item instance entity to Stock.DailyUseSerializedItemInstance. After the
 * shared entity setup, it requires the serial number, status and item reference, and marks the
 * dates, usage counters and location fields as optional.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using Eldatix.TorvaNia.Stock.Lookups;
    using System.Data.Entity.ModelConfiguration;

    public class DailyUseSerializedItemInstanceMap : EntityTypeConfiguration<DailyUseSerializedItemInstance>
    {
        public DailyUseSerializedItemInstanceMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.LinkedEntityVersion).IsRequired();

            this.Property(x => x.SerialNumber)
                .HasMaxLength(50)
                .IsRequired();

            this.Property(x => x.InstanceStatus)
                .IsRequired();

            // The date and usage fields below are all optional, so a row can be stored before
            // these values are known.
            this.Property(x => x.DueDate)
                .IsOptional();

            this.Property(x => x.AutoScrapDate)
                .IsOptional();

            this.Property(x => x.TargetServiceDate)
                .IsOptional();

            this.Property(x => x.LastService)
                .IsOptional();

            this.Property(x => x.LastCalibration)
                .IsOptional();

            this.Property(x => x.TimeFirstUse)
                .IsOptional();

            this.Property(x => x.NumberOfTimesUsed)
                .IsOptional();

            this.Property(x => x.PickedSeconds)
                .IsOptional();

            this.Property(x => x.ToolLifeConsumed)
                .IsOptional();

            // IsLocked gets no facet, so its nullability follows its CLR type.
            this.Property(x => x.IsLocked);

            this.Property(x => x.LastPick)
                .IsOptional();

            this.Property(x => x.ItemId)
                .IsRequired()
                .HasMaxLength(50);

            // StockLocationId and LotNumber may be null, so an instance can be stored without a
            // location or lot. ItemId, by contrast, must be present.
            this.Property(x => x.StockLocationId)
                .IsOptional()
                .HasMaxLength(50);

            this.Property(x => x.LotNumber)
                .IsOptional()
                .HasMaxLength(50);

            this.ToTable("DailyUseSerializedItemInstance", "Stock");
        }
    }
}
