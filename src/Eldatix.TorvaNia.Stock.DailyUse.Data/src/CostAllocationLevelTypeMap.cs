/*
 * Configures how Entity Framework stores cost allocation level types in
 * Stock.CostAllocationLevelType, with a required name of up to 100 characters and a required
 * IsFixed flag; levels reference these rows without cascade delete, as set in
 * CostAllocationLevelMap.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class CostAllocationLevelTypeMap : EntityTypeConfiguration<CostAllocationLevelType>
    {
        #region ctor

        public CostAllocationLevelTypeMap()
        {
            this.ConfigureAsSyncEntity();

            // Properties
            Property(x => x.Name)
                .IsRequired()
                .HasMaxLength(100);

            Property(x => x.IsFixed)
                .IsRequired();

            // Table & Column Mappings
            ToTable("CostAllocationLevelType", "Stock");
        }
        #endregion
    }


}
