/*
 * Gives the device settings service an Undelete operation. The repository is passed to the base
 * together with the device repository and copier, and is also kept here for that call.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed class AdministrationDeviceSettingsService : DeviceSettingsService, IAdministrationDeviceSettingsService
    {
        private readonly IAdministrationDeviceSettingsRepository _repository;

        public AdministrationDeviceSettingsService(
            IAdministrationDeviceSettingsRepository repository,
            IDeviceRepository deviceRepository,
            ObjectCopier copier)
            : base(repository, deviceRepository, copier)
        {
            _repository = repository;
        }

        /// <summary>
        /// Returns the repository's result as is.
        /// </summary>
        public bool Undelete(DeviceSettings entity)
        {
            return _repository.Undelete(entity);
        }
    }
}
