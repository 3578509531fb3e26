/*
 * Tray storage module with address, order, location counts, tray coverage, tray and field sizes,
 * device link, two dimension ranges, default location dimension, control flag, connected module,
 * version and creation type. All values are plain auto-properties, and LocationCount and
 * LocationOccupied are stored independently, so nothing here keeps the occupied count at or below
 * the total.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class TrayStorageModuleView
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public int? Order { get; set; }
        public int LocationCount { get; set; }
        public int LocationOccupied { get; set; }
        public int TrayCoverage { get; set; }
        public int TrayWidth { get; set; }
        public int TrayHeight { get; set; }
        public int TrayFieldWidth { get; set; }
        public int TrayFieldHeight { get; set; }
        public string StorageDeviceId { get; set; }
        public Domain.Model.Range FirstDimension { get; set; }
        public Domain.Model.Range SecondDimension { get; set; }
        public Dimension DefaultStockLocationDimension { get; set; }
		public bool IsControlled { get; set; }
        public string ConnectedModuleId { get; set; }
        public int? Version { get; set; }
        public LocationCreationType Type { get; set; }
    }
}
