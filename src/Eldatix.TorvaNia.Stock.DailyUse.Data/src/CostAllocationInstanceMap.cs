/*
 * Configures how Entity Framework stores cost allocation instances in
 * Stock.CostAllocationInstance, where each instance belongs to one definition and may sit under a
 * parent instance, so instances form a tree through Parent and Children.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class CostAllocationInstanceMap : EntityTypeConfiguration<CostAllocationInstance>
    {
        #region ctor

        public CostAllocationInstanceMap()
        {
            this.ConfigureAsSyncEntity();

            // Properties
            Property(x => x.ParentId)
                .HasMaxLength(50);

            // Relationships
            HasOptional(x => x.Parent)
                .WithMany(y => y.Children)
                .HasForeignKey(x => x.InternalParentId);

            Property(x => x.DefinitionId)
                .HasMaxLength(50)
                .IsRequired();

            HasRequired(x => x.Definition)
                .WithMany(y => y.Units)
                .HasForeignKey(x => x.InternalDefintionId);

            // These three relation collections are left out of the model, so Entity Framework
            // neither maps nor loads them through this table.
            Ignore(x => x.UserRelations);
            Ignore(x => x.UserGroupRelations);
            Ignore(x => x.ItemRelations);

            // Table & Column Mappings
            ToTable("CostAllocationInstance", "Stock");
        }
        #endregion
    }


}
