/*
 * Maps custom field values to the Stock.SerializedItemInstanceCustomFieldValue table, with each
 * row joining one serialized item instance to one custom field and holding a required value of up
 * to 400 characters.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class SerializedItemInstanceCustomFieldValueMap : EntityTypeConfiguration<SerializedItemInstanceCustomFieldValue>
    {
        public SerializedItemInstanceCustomFieldValueMap()
        {
            this.ConfigureAsSyncEntity();

            Property(x => x.Value).HasMaxLength(400).IsRequired();

            // Cascade delete is off on both links, so removing an instance or a custom field that
            // still has values fails rather than deleting those values.
            HasRequired(x => x.SerializedItemInstance).WithMany(x => x.CustomFieldValues)
                .HasForeignKey(x => x.SerializedItemInstanceInternalId).WillCascadeOnDelete(false);

            HasRequired(x => x.CustomField).WithMany(x => x.SerializedItemInstanceCustomFieldValues)
                .HasForeignKey(x => x.CustomFieldInternalId).WillCascadeOnDelete(false);

            ToTable("SerializedItemInstanceCustomFieldValue", "Stock");
        }
    }
}
