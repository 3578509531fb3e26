using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by DeviceInformationDbRepository.
    /// </summary>
    public interface IDeviceInformationRepository : IEntityRepository<DeviceInformation>, IFindSupportRepository<DeviceInformation>, ICustomerDeletable
    {
    }
}
