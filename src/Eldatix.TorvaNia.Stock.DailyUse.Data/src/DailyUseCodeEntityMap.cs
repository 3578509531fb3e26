/*
 * Configures how Entity Framework stores rows in Stock.DailyUseCodeEntity, each pairing an entity
 * id and entity type with a code and a code type, all four required.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class DailyUseCodeEntityMap : EntityTypeConfiguration<DailyUseCodeEntity>
    {
        #region ctor

        public DailyUseCodeEntityMap()
        {
            // Uses ConfigureAsEntity, not the sync setup that the cost allocation maps use.
            this.ConfigureAsEntity();

            // Properties
            Property(x => x.EntityId)
                .IsRequired()
                .HasMaxLength(50);

            Property(x => x.EntityType)
                .IsRequired()
                .HasMaxLength(50);

            Property(x => x.Code)
                .IsRequired()
                .HasMaxLength(50);

            Property(x => x.CodeType)
                .IsRequired();

            // Table & Column Mappings
            ToTable("DailyUseCodeEntity", "Stock");
        }
        #endregion
    }


}
