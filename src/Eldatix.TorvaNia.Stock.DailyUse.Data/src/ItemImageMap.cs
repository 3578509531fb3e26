/*
 * Maps item images to Stock.ItemImage. The item id, MIME type and content are all NOT NULL, so an
 * image row cannot be saved without any of them.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
	public class ItemImageMap : EntityTypeConfiguration<ItemImage>
	{
		public ItemImageMap()
		{
			this.ConfigureAsSyncEntity<ItemImage>();

			this.Property(x => x.ItemId)
				.IsRequired()
				.HasMaxLength(50);

			this.Property(x => x.MimeType)
				.IsRequired()
				.HasMaxLength(50);

			this.Property(x => x.Content)
				.IsRequired();

			this.ToTable("ItemImage", "Stock");
		}
	}
}
