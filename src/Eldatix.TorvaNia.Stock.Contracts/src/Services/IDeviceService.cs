/*
 * Device service for lock and unlock requests, for confirming lock, synchronization and online
 * status, and for checking synchronization progress and whether a device is online.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface IDeviceService
		: IEntityService<Device>
	{
		bool RequestDeviceLock(string deviceId);

		bool RequestDeviceUnlock(string deviceId);

		DeviceStatus ConfirmDeviceLockStatus(string userName, string deviceId);

		void ConfirmSynchronizationStatus(string deviceId, bool inProgress);

		void ConfirmDeviceOnline(string deviceId, string userName, long? lastSfiChange);

		/// <summary>
		/// The device id defaults to null, so callers may omit it.
		/// </summary>
		bool CheckSynchronizationStatusInProgress(string deviceId = null);

		bool? IsDeviceOnline(string deviceId);
	}
}
