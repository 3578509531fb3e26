using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by StorageDeviceAclDbRepository.
    /// </summary>
    public interface IStorageDeviceAclRepository : IEntityRepository<StorageDeviceAcl>, IFindSupportRepository<StorageDeviceAcl>, ICustomerDeletable
    {
    }
}
