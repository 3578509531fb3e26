using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by DeviceDbRepository.
    /// </summary>
    public interface IDeviceRepository : IEntityRepository<Device>, IFindSupportRepository<Device>, ICustomerDeletable
    {
    }
}
