using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Stock.Contracts.Validation
{
    /// <summary>
    /// Validates the devices before they are read, added, updated or deleted.
    /// </summary>
    public interface IDeviceValidationService : IEntityValidationService<Device>
    {
    }
}
