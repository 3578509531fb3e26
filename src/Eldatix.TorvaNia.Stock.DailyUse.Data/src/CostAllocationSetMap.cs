/*
 * Configures how Entity Framework stores cost allocation sets in Stock.CostAllocationSet, with a
 * required external id and a required name, each capped at 50 characters; the set's Acl entries
 * are mapped from CostAllocationSetAclMap.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class CostAllocationSetMap : EntityTypeConfiguration<CostAllocationSet>
    {
        #region ctor

        public CostAllocationSetMap()
        {
            this.ConfigureAsSyncEntity();

            // Properties
            Property(x => x.ExternalId)
                .IsRequired()
                .HasMaxLength(50);

            Property(x => x.Name)
                .IsRequired()
                .HasMaxLength(50);

            // Table & Column Mappings
            ToTable("CostAllocationSet", "Stock");
        }
        #endregion
    }


}
