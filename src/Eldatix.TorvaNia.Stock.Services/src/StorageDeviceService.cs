using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    /// <summary>
    /// The storage devices of the stock (registered for IStorageDeviceService by the daily-use container, read and
    /// written by the storage-device import and export).
    /// </summary>
    public class StorageDeviceService : StockEntityService<StorageDevice>, IStorageDeviceService
    {
        public StorageDeviceService(IStorageDeviceRepository repository, ObjectCopier copier)
            : base(repository, copier, null)
        {
        }

        public override void Add(StorageDevice item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                // As for storage modules, only a missing id is generated.
                item.Id = Repository.GetId();
            }
            base.Add(item);
        }
    }
}
