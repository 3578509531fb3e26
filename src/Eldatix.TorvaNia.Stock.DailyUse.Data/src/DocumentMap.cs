/*
 * Maps documents attached to items into Stock.Document, requiring a name and linking each document
 * to exactly one item through ItemInternalId.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class DocumentMap : EntityTypeConfiguration<Document>
    {
        public DocumentMap()
        {
            this.ConfigureAsSyncEntity();

            this.Property(x => x.Name).IsRequired().HasMaxLength(100);
            // These properties carry no facet here, so EF conventions decide their column types
            // and nullability.
            this.Property(x => x.DocumentType);
            this.Property(x => x.ReferenceType);
            this.Property(x => x.Path).IsOptional().HasMaxLength(400);
            this.Property(x => x.ShowOnSfi);
            this.Property(x => x.CatalogId).HasMaxLength(50).IsOptional();
            this.Property(x => x.ItemId);
            // HasRequired makes ItemInternalId a non-null foreign key, so a document cannot be
            // saved without an item.
            this.HasRequired(x => x.Item).WithMany(y => y.Documents).HasForeignKey(x => x.ItemInternalId);

            ToTable("Document", "Stock");
        }
    }
}
