/*
 * Maps links between pick lists and user groups to the Stock.PickListUserGroupRelation table, with
 * each row requiring a user group identifier and one parent pick list.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class PickListUserGroupRelationMap : EntityTypeConfiguration<PickListUserGroupRelation>
    {
        public PickListUserGroupRelationMap()
        {
            this.ConfigureAsSyncEntity();

            Property(x => x.UserGroupId).IsRequired().HasMaxLength(50);

            // The join goes through PickListInternalId, and nothing here ties the PickListId
            // string kept alongside it to that key.
            HasRequired(x => x.PickList).WithMany(y => y.UserGroupRelations)
                .HasForeignKey(x => x.PickListInternalId);

            Property(x => x.PickListId).HasMaxLength(50).IsRequired();

            ToTable("PickListUserGroupRelation", "Stock");
        }
    }
}
