/*
 * A daily-use device configuration validator that adds no rules of its own and passes the storage
 * device repository and stock event source straight to its base.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Validation
{
    using Infrastructure.Contracts.Repositories;

    using Eldatix.TorvaNia.Stock.Crosscutting;
    using Eldatix.TorvaNia.Stock.Services.Validation;

    public class DailyUseDeviceConfigurationValidationService : DeviceConfigurationValidationService
    {
        public DailyUseDeviceConfigurationValidationService(IStorageDeviceRepository storageDeviceRepository, StockEventSource log)
            : base(storageDeviceRepository, log)
        {
        }
    }
}
