/*
 * Maps the cost allocation lines of a return to Stock.ReturnCostAllocation, fixing string lengths
 * and nullability per column.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    using System.Data.Entity.ModelConfiguration;

    using Eldatix.TorvaNia.Infrastructure.EntityFramework;

    public class ReturnCostAllocationMap : EntityTypeConfiguration<ReturnCostAllocation>
    {
        public ReturnCostAllocationMap()
        {
            this.ConfigureAsEntity();

            Property(x => x.ReturnId).IsRequired().HasMaxLength(50);

            // Required link to the owning return through ReturnInternalId; the inverse collection
            // is Return.CostAllocations, so rows loaded with a return appear there.
            HasRequired(x => x.Return).WithMany(y => y.CostAllocations).HasForeignKey(x => x.ReturnInternalId);

            Property(x => x.Order).IsRequired();
            Property(x => x.LevelId).IsRequired().HasMaxLength(50);
            Property(x => x.LevelName).IsRequired().HasMaxLength(100);
            Property(x => x.IsPhysical).IsRequired();
            // Definition, value and cost carrier columns are nullable, while level id, level name,
            // order and IsPhysical must always be set.
            Property(x => x.DefinitionId).IsOptional().HasMaxLength(50);
            Property(x => x.DefinitionValue).IsOptional().HasMaxLength(100);
            Property(x => x.Value).IsOptional().HasMaxLength(400);
            Property(x => x.CostCarrier).IsOptional().HasMaxLength(400);

            ToTable("ReturnCostAllocation", "Stock");
        }
    }
}
