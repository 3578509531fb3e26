using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by StorageModuleDbRepository.
    /// </summary>
    public interface IStorageModuleRepository : IEntityRepository<StorageModule>, IFindSupportRepository<StorageModule>, ICustomerDeletable
    {
    }
}
