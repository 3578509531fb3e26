/*
 * Maps the item-to-location assignment entity to Stock.DailyUseItemLocationAssignment. The
 * constructor runs the shared entity setup, then sets string lengths and required flags.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using Eldatix.TorvaNia.Infrastructure.EntityFramework;
    using System.Data.Entity.ModelConfiguration;

    public class DailyUseItemLocationAssignmentMap : EntityTypeConfiguration<DailyUseItemLocationAssignment>
    {
        public DailyUseItemLocationAssignmentMap()
        {
            this.ConfigureAsEntity();

            this.Property(x => x.LinkedEntityVersion).IsRequired();

            // These bare Property calls add no facets, so each column's type and nullability come
            // from conventions.
            this.Property(x => x.Quantity);

            this.Property(x => x.MaxQuantity);

            this.Property(x => x.Rule);

            this.Property(x => x.LastInventory);

            this.Property(x => x.LastRestock);

            this.Property(x => x.ChangeReason);

            this.Property(x => x.ItemId)
                .HasMaxLength(50);

            this.Property(x => x.LocationId)
                .HasMaxLength(50);

            // LotNumber is explicitly optional. ItemId and LocationId above are nullable too,
            // because strings default to nullable unless IsRequired is set.
            this.Property(x => x.LotNumber)
                .IsOptional()
                .HasMaxLength(50);

            this.Property(x => x.PendingSynchronization).IsRequired();

            this.ToTable("DailyUseItemLocationAssignment", "Stock");
        }
    }
}
