/*
 * Configures the Entity Framework mapping of AssemblyItemRelation: the shared sync-entity
 * settings, two required foreign-key links whose deletes do not cascade, a required Position of at
 * most 50 characters, and the table Stock.AssemblyItemRelation.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class AssemblyItemRelationMap : EntityTypeConfiguration<AssemblyItemRelation>
    {
        public AssemblyItemRelationMap()
        {
            this.ConfigureAsSyncEntity();
            // With cascade delete off, a parent row that still has relation rows pointing at it
            // cannot be deleted until those rows are removed first.
            this.HasRequired(x => x.Assembly)
               .WithMany(a => a.Assemblies)
               .HasForeignKey(x => x.InternalAssemblyId)
               .WillCascadeOnDelete(false);
            this.HasRequired(x => x.AssemblyItem)
               .WithMany(a => a.AssemblyItems)
               .HasForeignKey(x => x.InternalAssemblyItemId)
               .WillCascadeOnDelete(false);
            this.Property(x => x.Position)
                .HasMaxLength(50)
                .IsRequired();

            this.ToTable("AssemblyItemRelation", "Stock");
        }
    }
}
