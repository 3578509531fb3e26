/*
 * Preview of a storage device configuration: an identifier, a change flag and module info views.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class StorageDeviceConfigurationPreview
	{
		public string Id { get; set; }
		public bool HasChanges { get; set; }
		public ICollection<StorageModuleInfoView> Configuration { get; set; }
	}
}
