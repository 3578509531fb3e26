/*
 * Configures how Entity Framework stores cost allocation levels in Stock.CostAllocationLevel,
 * where each level points to a required level type and carries an order, flags and length limits
 * for its values; cascade delete is off on the level type link, so the database refuses to delete
 * a level type that levels still use.
 */
using System.Data.Entity.ModelConfiguration;
using EntityFramework.DynamicFilters;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class CostAllocationLevelMap : EntityTypeConfiguration<CostAllocationLevel>
    {
        #region ctor

        public CostAllocationLevelMap()
        {
            this.ConfigureAsSyncEntity();

            // Properties
            Property(x => x.LevelTypeId)
                .IsRequired()
                .HasMaxLength(50);

            // Relationships
            HasRequired(x => x.LevelType)
                .WithMany()
                .HasForeignKey(x => x.LevelTypeInternalId)
                .WillCascadeOnDelete(false);

            Property(x => x.Order);

            Property(x => x.IsPhysical)
                .IsRequired();

            Property(x => x.IsRequired)
                .IsRequired();

            Property(x => x.IsValidated)
                .IsRequired();

            // MinLength, MaxLength and Type get no facets here, so their nullability follows their
            // property types.
            Property(x => x.MinLength);

            Property(x => x.MaxLength);

            Property(x => x.Type);

            // AllowedValuesInternal is mapped as a column of its own, with no length set here.
            Property(x => x.AllowedValuesInternal);

            // Table & Column Mappings
            ToTable("CostAllocationLevel", "Stock");
        }
        #endregion
    }


}
