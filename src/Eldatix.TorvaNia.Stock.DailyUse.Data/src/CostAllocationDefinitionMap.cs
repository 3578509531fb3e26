/*
 * Configures how Entity Framework stores cost allocation definitions in
 * Stock.CostAllocationDefinition: the lengths and nullability of the columns, and the required
 * link from each definition to a level, which lists the definition in its Definitions collection.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class CostAllocationDefinitionMap : EntityTypeConfiguration<CostAllocationDefinition>
    {
        #region ctor

        public CostAllocationDefinitionMap()
        {
            this.ConfigureAsSyncEntity();

            // Properties
            Property(x => x.Value)
                .IsRequired()
                .HasMaxLength(100);

            Property(x => x.IsActive);

            Property(x => x.CostCarrier)
                .HasMaxLength(400);

            // LevelId is its own required string column, separate from InternalLevelId, which is
            // the foreign key behind the Level navigation.
            Property(x => x.LevelId)
                .IsRequired()
                .HasMaxLength(50);

            // Relationships
            HasRequired(x => x.Level)
                .WithMany(y => y.Definitions)
                .HasForeignKey(x => x.InternalLevelId);

            Property(x => x.AllowCustomValue)
               .IsRequired();

            // Table & Column Mappings
            ToTable("CostAllocationDefinition", "Stock");
        }
        #endregion
    }


}
