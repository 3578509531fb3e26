/*
 * Maps item device assignments to Stock.ItemDeviceAssignment. Each row needs both a device and an
 * item, joined through their internal id foreign keys, and cascade behaviour is left to the
 * model's conventions.
 */
using System.Data.Entity.ModelConfiguration;
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
	public class ItemDeviceAssignmentMap : EntityTypeConfiguration<ItemDeviceAssignment>
	{
		public ItemDeviceAssignmentMap()
		{
			this.ConfigureAsSyncEntity<ItemDeviceAssignment>();

			this.HasRequired(x => x.Device)
				.WithMany(y => y.CatalogItemQuantityPreferenceses)
				.HasForeignKey(x => x.DeviceInternalId);

			this.HasRequired(x => x.Item)
				.WithMany(x => x.ItemQuantityPreferences)
				.HasForeignKey(x => x.ItemInternalId);

			this.Property(x => x.ServiceAddonInformation).HasMaxLength(400);
			this.Property(x => x.ItemId).HasMaxLength(50);
			this.Property(x => x.DeviceId).HasMaxLength(50);
			// SafetyStock exists only on the entity. It gets no column and is never read from or
			// written to this table.
			this.Ignore(x => x.SafetyStock);

			this.ToTable("ItemDeviceAssignment", "Stock");
		}
	}
}
