/*
 * Maps links between pick lists and single users to the Stock.PickListUserRelation table,
 * configured like the user group links but keyed by a user identifier.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class PickListUserRelationMap : EntityTypeConfiguration<PickListUserRelation>
    {
        public PickListUserRelationMap()
        {
            this.ConfigureAsSyncEntity();

            Property(x => x.UserId).IsRequired().HasMaxLength(50);

            // Each row must point at one pick list through PickListInternalId.
            HasRequired(x => x.PickList).WithMany(y => y.UserRelations)
                .HasForeignKey(x => x.PickListInternalId);

            Property(x => x.PickListId).HasMaxLength(50).IsRequired();

            ToTable("PickListUserRelation", "Stock");
        }
    }
}
