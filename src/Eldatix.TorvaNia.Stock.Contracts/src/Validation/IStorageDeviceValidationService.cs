using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    /// <summary>
    /// Validates the storage devices (the device validation asks it whether each storage device of a device may be
    /// deleted).
    /// </summary>
    public interface IStorageDeviceValidationService : IEntityValidationService<StorageDevice>, IManyEntitiesValidationService<StorageDevice>
    {
    }
}
