/*
 * Adds restoring of deleted devices to the device service. All constructor arguments go to the
 * base unchanged, and the repository is also kept under its administration type, through which
 * Undelete is called.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Synchronization.Administration.Data.Context;
using Device = Eldatix.TorvaNia.Stock.Device;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed class AdministrationDeviceService : DeviceService, IAdministrationDeviceService
	{
		private readonly IAdministrationDeviceRepository _repository;

		public AdministrationDeviceService(
			IAdministrationDeviceRepository repository,
			IStorageDeviceService storageDeviceService,
			IDeviceInformationService deviceInformationService,
			IDeviceSettingsService deviceSettingsService,
			IShopFloorNotificationsClient shopFloorNotificationsClient,
			IItemDeviceAssignmentService itemDeviceAssignmentService,
			SynchronizationAdministrationDbContext synchronizationAdministrationDbContext,
			ObjectCopier copier)
			: base(
				repository,
				storageDeviceService,
				deviceInformationService,
				deviceSettingsService,
				shopFloorNotificationsClient,
				itemDeviceAssignmentService,
				synchronizationAdministrationDbContext,
				copier)
		{
			// Same object the base received, kept here typed as IAdministrationDeviceRepository
			// for the Undelete call.
			_repository = repository;
		}

		/// <summary>
		/// Delegates directly to the repository and returns its result as is.
		/// </summary>
		public bool Undelete(Device device)
		{
			return _repository.Undelete(device);
		}
	}
}
