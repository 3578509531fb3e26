/*
 * Configures how Entity Framework stores cost allocation structures in
 * Stock.CostAllocationStructure as flat rows. Each row holds up to eight level and definition id
 * pairs, numbered 0 to 7, plus an access type, a name and optional item and set ids. No
 * relationship is configured for any of these ids in this map, so they are mapped as plain string
 * columns.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class CostAllocationStructureMap : EntityTypeConfiguration<CostAllocationStructure>
    {
        #region ctor

        public CostAllocationStructureMap()
        {
            this.ConfigureAsSyncEntity();

            // Properties
            Property(x => x.Id)
                .IsRequired()
                .HasMaxLength(150);

            Property(x => x.AclType)
                .IsRequired();

            Property(x => x.Name)
                .HasMaxLength(100);

            Property(x => x.ItemId)
                .HasMaxLength(50);

            Property(x => x.SetId)
                .HasMaxLength(50);

            // Only Level0Id is required, so each row names at least its first level; Definition0Id
            // and every later level and definition id may be null.
            Property(x => x.Level0Id)
                .IsRequired()
                .HasMaxLength(50);

            Property(x => x.Definition0Id)
                .HasMaxLength(50);

            Property(x => x.Level1Id)
                .HasMaxLength(50);

            Property(x => x.Definition1Id)
                .HasMaxLength(50);

            Property(x => x.Level2Id)
                .HasMaxLength(50);

            Property(x => x.Definition2Id)
                .HasMaxLength(50);

            Property(x => x.Level3Id)
                .HasMaxLength(50);

            Property(x => x.Definition3Id)
                .HasMaxLength(50);

            Property(x => x.Level4Id)
                .HasMaxLength(50);

            Property(x => x.Definition4Id)
                .HasMaxLength(50);

            Property(x => x.Level5Id)
                .HasMaxLength(50);

            Property(x => x.Definition5Id)
                .HasMaxLength(50);

            Property(x => x.Level6Id)
                .HasMaxLength(50);

            Property(x => x.Definition6Id)
                .HasMaxLength(50);

            Property(x => x.Level7Id)
                .HasMaxLength(50);

            Property(x => x.Definition7Id)
                .HasMaxLength(50);

            // Table & Column Mappings
            ToTable("CostAllocationStructure", "Stock");
        }
        #endregion
    }


}
