/*
 * Configures how Entity Framework stores the list entries of custom fields in
 * Stock.CustomFieldListItem, each with a required name of up to 400 characters and a required link
 * into its custom field's ListItems collection. Cascade delete is off on that link, so the
 * database refuses to delete a custom field while list items still reference it.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class CustomFieldListItemMap : EntityTypeConfiguration<CustomFieldListItem>
    {
        #region ctor

        public CustomFieldListItemMap()
        {
            this.ConfigureAsSyncEntity();

            // Properties
            Property(x => x.CustomFieldId)
                .IsRequired()
                .HasMaxLength(50);

            Property(x => x.Name)
                .IsRequired()
                .HasMaxLength(400);

            // Relationships
            HasRequired(x => x.CustomField)
                .WithMany(x => x.ListItems)
                .HasForeignKey(x => x.CustomFieldInternalId)
                .WillCascadeOnDelete(false);
            
            // Table & Column Mappings
            ToTable("CustomFieldListItem", "Stock");
        }
        #endregion
    }
}
