/*
 * Maps PickListCARelation rows to Stock.PickListCARelation. Each row is tied to one required pick
 * list through PickListInternalId and is listed in that pick list's CARelations.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class PickListCARelationMap : EntityTypeConfiguration<PickListCARelation>
    {
        public PickListCARelationMap()
        {
            this.ConfigureAsSyncEntity<PickListCARelation>();
            this.Property(x => x.Value).HasMaxLength(100);
            this.HasRequired(x => x.PickList).WithMany(y => y.CARelations).HasForeignKey(x => x.PickListInternalId);
            // PickListId and CALevelId are NOT NULL. CADefinitionId and Value may be null and are
            // capped at 50 and 100 characters.
            this.Property(x => x.PickListId).HasMaxLength(50).IsRequired();
            this.Property(x => x.CALevelId).HasMaxLength(50).IsRequired();
            this.Property(x => x.CADefinitionId).HasMaxLength(50);
            this.ToTable("PickListCARelation", "Stock");
        }
    }
}
