/*
 * Maps PickCostAllocation to Stock.PickCostAllocation without the shared entity helpers. The key,
 * audit columns and version are configured by hand, and each allocation is linked to its Pick
 * through the string PickId.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using System.ComponentModel.DataAnnotations.Schema;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data
{
    public class PickCostAllocationMap : EntityTypeConfiguration<PickCostAllocation>
    {
        public PickCostAllocationMap()
        {
            // InternalId is ignored, so Id below is the only key.
            this.Ignore(x => x.InternalId);

            this.Property(x => x.CustomerId).IsRequired();

            this.HasKey(x => x.Id);
            // The caller must assign Id before insert, because the database does not generate it.
            this.Property(x => x.Id).HasMaxLength(50).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            this.Property(x => x.CreatedOn).IsRequired();
            this.Property(x => x.CreatedBy).HasMaxLength(50).IsRequired();
            this.Property(x => x.LastModified).IsRequired();
            this.Property(x => x.ModifiedBy).HasMaxLength(50).IsRequired();
            // As a concurrency token, Version is included in the WHERE clause of updates and
            // deletes. If it no longer matches the stored value, Entity Framework throws a
            // concurrency exception instead of overwriting.
            this.Property(x => x.Version).IsConcurrencyToken().IsRequired();
            this.Property(x => x.PickId).IsRequired().HasMaxLength(50);
            
            // PickId is both the required column above and the foreign key. A Pick lists these
            // rows in CostAllocations.
            this.HasRequired(x => x.Pick)
                .WithMany(y => y.CostAllocations)
                .HasForeignKey(x => x.PickId);
            
            this.Property(x => x.Order).IsRequired();
            this.Property(x => x.LevelId).IsRequired().HasMaxLength(50);
            this.Property(x => x.LevelName).IsRequired().HasMaxLength(100);
            this.Property(x => x.IsPhysical).IsRequired();
            // DefinitionId and DefinitionValue may be null.
            this.Property(x => x.DefinitionId).IsOptional().HasMaxLength(50);
            this.Property(x => x.DefinitionValue).IsOptional().HasMaxLength(100);
            // Value and CostCarrier are optional too, each up to 400 characters.
            this.Property(x => x.Value).IsOptional().HasMaxLength(400);
            this.Property(x => x.CostCarrier).IsOptional().HasMaxLength(400);

            this.ToTable("PickCostAllocation", "Stock");
        }
    }
}
