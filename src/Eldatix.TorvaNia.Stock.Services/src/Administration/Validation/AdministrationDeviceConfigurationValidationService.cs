/*
 * Administration variant of device configuration validation that adds no behaviour of its own; it
 * only passes the storage device repository and event log to the inherited service.
 */
using Eldatix.TorvaNia.Stock.Services.Validation;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Validation
{
    public class AdministrationDeviceConfigurationValidationService : DeviceConfigurationValidationService
    {
        public AdministrationDeviceConfigurationValidationService(IStorageDeviceRepository storageDeviceRepository, StockEventSource log)
            : base(storageDeviceRepository, log)
        {
        }
    }
}
