/*
 * Queries the tray storage module views of one storage device within a device.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
	public interface ITrayStorageModuleService
	{
		IQueryable<TrayStorageModuleView> GetViews(string deviceId, string storageDeviceId);
	}
}
