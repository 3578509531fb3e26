/*
 * Maps item translations to Stock.ItemTranslation. Each row belongs to one required item via
 * ItemInternalId and also keeps the item's string id, which is required and up to 50 characters
 * long.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    public class ItemTranslationMap : EntityTypeConfiguration<ItemTranslation>
    {
        public ItemTranslationMap()
        {
            this.ConfigureAsSyncEntity<ItemTranslation>();
            this.Property(x => x.ItemId).IsRequired().HasMaxLength(50);
            this.HasRequired(x => x.Item).WithMany(y => y.Translations).HasForeignKey(x => x.ItemInternalId);
            this.Property(x => x.TranslationEntryInternalId);
            this.ToTable("ItemTranslation", "Stock");
        }
    }
}
