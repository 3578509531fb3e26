/*
 * Configures how Entity Framework stores a SparePartRelation in Stock.SparePartRelation, linking
 * an Item to a SparePart with a quantity and a positions text. Two required foreign keys tie it to
 * both ends, and the string ids, quantity and positions are all non-null.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using System.Data.Entity.ModelConfiguration;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class SparePartRelationMap : EntityTypeConfiguration<SparePartRelation>
    {
        public SparePartRelationMap()
        {
            this.ConfigureAsSyncEntity();

            // Deleting either linked row does not cascade here, so the relation rows must be
            // removed first or the database rejects the delete.
            this.HasRequired(x => x.Item)
                .WithMany(y => y.SpareParts)
                .HasForeignKey(x => x.ItemInternalId)
                .WillCascadeOnDelete(false);
            this.HasRequired(x => x.SparePart)
                .WithMany(y => y.MainParts)
                .HasForeignKey(x => x.SparePartInternalId)
                .WillCascadeOnDelete(false);
            this.Property(x => x.ItemId)
                .IsRequired()
                .HasMaxLength(50);
            this.Property(x => x.SparePartId)
                .IsRequired()
                .HasMaxLength(50);
            this.Property(x => x.Quantity)
                .IsRequired();
            this.Property(x => x.Positions)
                .HasMaxLength(50)
                .IsRequired();

            this.ToTable("SparePartRelation", "Stock");
        }
    }
}
