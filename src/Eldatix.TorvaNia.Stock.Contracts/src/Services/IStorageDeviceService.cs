using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The storage devices of the stock.
    /// </summary>
    public interface IStorageDeviceService : IEntityService<StorageDevice>
    {
    }
}
