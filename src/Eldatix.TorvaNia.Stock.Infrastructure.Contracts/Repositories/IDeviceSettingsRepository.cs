using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by DeviceSettingsDbRepository.
    /// </summary>
    public interface IDeviceSettingsRepository : IEntityRepository<DeviceSettings>, IFindSupportRepository<DeviceSettings>, ICustomerDeletable
    {
    }
}
