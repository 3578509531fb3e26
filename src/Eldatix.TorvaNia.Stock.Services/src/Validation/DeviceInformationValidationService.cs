/*
 * Validates a DeviceInformation before it is stored. It requires a non-empty DeviceId that names a
 * device found in the device repository, then hands the entity on to the base class's add-time
 * validation.
 */
using JetBrains.Annotations;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Validation
{
    [UsedImplicitly]
    public class DeviceInformationValidationService : StockEntityValidationService<DeviceInformation>, IDeviceInformationValidationService
    {
        private readonly IDeviceRepository _deviceRepository;

        public DeviceInformationValidationService(IDeviceInformationRepository repository,
            IDeviceRepository deviceRepository,
            StockEventSource log) : base(repository, log)
        {
            _deviceRepository = deviceRepository;
        }

        public EntityValidationResult ValidateDeviceInformation(DeviceInformation deviceInformation)
        {
            // The null-conditional makes a null deviceInformation fail here as NotFound rather
            // than throw. Because || short-circuits, the repository lookup runs only when the id
            // is non-empty.
            if (string.IsNullOrEmpty(deviceInformation?.DeviceId) || _deviceRepository.Get(deviceInformation.DeviceId) == null)
            {
                return Critical(TorvaNia.AdminPortal.Resources.CommonResources.NotFound);
            }
            
            // Only entities whose device exists reach the base add-time rules.
            return OnValidateBeforeAdd(deviceInformation);
        }      
    }
}
