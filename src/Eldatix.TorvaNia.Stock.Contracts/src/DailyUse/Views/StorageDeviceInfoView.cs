/*
 * Storage device summary with name, capabilities as a long, manufacturer, stock location flag and
 * module info views.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class StorageDeviceInfoView
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public long Capabilities { get; set; }
		public string Manufacturer { get; set; }
		public bool HasStockLocations { get; set; }
		public ICollection<StorageModuleInfoView> StorageModules { get; set; }
	}
}
