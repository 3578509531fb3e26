/*
 * Maps item-to-location assignments to Stock.ItemLocationAssignment. Each row requires both an
 * item and a location through their internal ids, and ItemMap exposes these rows as
 * ItemQuantitySettings.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
	public class ItemLocationAssignmentMap : EntityTypeConfiguration<ItemLocationAssignment>
	{
		public ItemLocationAssignmentMap()
		{
			this.ConfigureAsSyncEntity<ItemLocationAssignment>();

			this.HasRequired(x => x.Item)
				.WithMany(x => x.ItemQuantitySettings)
				.HasForeignKey(x => x.ItemInternalId);

			this.HasRequired(x => x.Location)
				.WithMany(y => y.ItemQuantitySettings)
				.HasForeignKey(x => x.LocationInternalId);

			this.Property(x => x.ItemId).HasMaxLength(50);
			this.Property(x => x.LocationId).HasMaxLength(50);

			// The lot number column is nullable, so an assignment can exist without a lot. When
			// one is set, it is capped at 50 characters.
			this.Property(x => x.LotNumber)
				.IsOptional()
				.HasMaxLength(50);

			this.ToTable("ItemLocationAssignment", "Stock");
		}
	}
}
