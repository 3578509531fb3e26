/*
 * Gives a device's storage device views and the module configuration behind them. Device lists
 * come back as composable queries, and module info comes back as plain enumerables.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
	public interface IStorageDeviceViewService
	{
		IQueryable<StorageDeviceView> GetStorageDevicesView(string deviceId);
		IQueryable<StorageDeviceView> GetUninitializedStorageDeviceViews(string deviceId);
		/// <summary>
		/// Takes the configuration file as a string and needs no device id.
		/// </summary>
		IEnumerable<StorageModuleInfoView> PreviewConfiguration(string storageDeviceId, string configurationFile);
		IEnumerable<StorageModuleInfoView> GetConfiguration(string deviceId, string storageDeviceId, string[] storageModuleIds);
	}
}
