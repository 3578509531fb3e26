/*
 * Maps pick-list item links to the Stock.PickListItemRelation table, with each row tied to exactly
 * one pick list and holding required pick list and item identifiers of up to 50 characters.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class PickListItemRelationMap : EntityTypeConfiguration<PickListItemRelation>
    {
        public PickListItemRelationMap()
        {
            this.ConfigureAsSyncEntity();

            // The relationship is keyed by PickListInternalId, which is separate from the
            // PickListId string configured below.
            HasRequired(x => x.PickList).WithMany(y => y.ItemRelations)
                .HasForeignKey(x => x.PickListInternalId);

            Property(x => x.PickListId).HasMaxLength(50).IsRequired();
            Property(x => x.ItemId).HasMaxLength(50).IsRequired();

            ToTable("PickListItemRelation", "Stock");
        }
    }
}
