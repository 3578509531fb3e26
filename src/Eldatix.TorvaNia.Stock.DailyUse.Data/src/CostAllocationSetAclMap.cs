/*
 * Configures how Entity Framework stores access-control entries for cost allocation sets in
 * Stock.CostAllocationSetAcl; each entry is tied to one set through SetInternalId and listed in
 * that set's Acl collection.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class CostAllocationSetAclMap : EntityTypeConfiguration<CostAllocationSetAcl>
    {
        #region ctor

        public CostAllocationSetAclMap()
        {
            // Uses the ACL variant of the shared setup rather than ConfigureAsSyncEntity, unlike
            // the other cost allocation maps.
            this.ConfigureAsAclSyncEntity();

            // Properties
            Property(x => x.SetId)
                .IsRequired()
                .HasMaxLength(50);

            // Relationships
            HasRequired(x => x.Set)
                .WithMany(y => y.Acl)
                .HasForeignKey(x => x.SetInternalId);

            // Table & Column Mappings
            ToTable("CostAllocationSetAcl", "Stock");
        }
        #endregion
    }
}
