/*
 * Extends the device information service with a way to restore a deleted entry. The same
 * repository instance goes to the base constructor and is also kept here under its administration
 * type, through which the Undelete call is made.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Tasks.Contracts;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed class AdministrationDeviceInformationService : DeviceInformationService, IAdministrationDeviceInformationService
	{
		private readonly IAdministrationDeviceInformationRepository _repository;

		public AdministrationDeviceInformationService(
			IScheduleService scheduleService,
			IGeneralSettingsService generalSettingsService,
			ISystemEventService systemEventService,
			IAdministrationDeviceInformationRepository repository,
			ObjectCopier copier,
            StockEventSource eventSource)
			: base(
                  scheduleService, generalSettingsService, systemEventService, repository, copier, eventSource)
		{
			// Held as IAdministrationDeviceInformationRepository so Undelete can be called on it;
			// it is the same object the base received.
			_repository = repository;
		}

		/// <summary>
		/// The repository's result is returned unchanged; what true or false means is decided
		/// there.
		/// </summary>
		public bool Undelete(DeviceInformation entity)
		{
			return _repository.Undelete(entity); ;
		}
	}
}
