using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The storage modules of the storage devices.
    /// </summary>
    public interface IStorageModuleService : IEntityService<StorageModule>
    {
    }
}
