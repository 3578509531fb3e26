using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by StorageDeviceDbRepository.
    /// </summary>
    public interface IStorageDeviceRepository : IEntityRepository<StorageDevice>, IFindSupportRepository<StorageDevice>, ICustomerDeletable
    {
    }
}
