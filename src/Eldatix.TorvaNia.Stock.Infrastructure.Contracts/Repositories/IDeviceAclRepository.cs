using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by DeviceAclDbRepository.
    /// </summary>
    public interface IDeviceAclRepository : IEntityRepository<DeviceAcl>, IFindSupportRepository<DeviceAcl>, ICustomerDeletable
    {
    }
}
