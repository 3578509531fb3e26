/*
 * Maps item custom field values to the Stock.ItemCustomFieldValue table. Each row links one item
 * to one custom field and holds a required text value of up to 400 characters.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
	public class ItemCustomFieldValueMap : EntityTypeConfiguration<ItemCustomFieldValue>
	{
		public ItemCustomFieldValueMap()
		{
			this.ConfigureAsSyncEntity<ItemCustomFieldValue>();

			this.Property(x => x.Value)
				.IsRequired()
				.HasMaxLength(400);

			// Cascade delete is off on both links, so the database refuses to delete an item or a
			// custom field while value rows still reference it.
			this.HasRequired(x => x.Item)
				.WithMany(x => x.CustomFieldValues)
				.HasForeignKey(x => x.ItemInternalId)
				.WillCascadeOnDelete(false);

			this.HasRequired(x => x.CustomField)
				.WithMany(x => x.ItemCustomFieldValues)
				.HasForeignKey(x => x.CustomFieldInternalId)
				.WillCascadeOnDelete(false);

			this.ToTable("ItemCustomFieldValue", "Stock");
		}
	}
}
