/*
 * Repository for storage modules whose internal-id step looks up the storage device by
 * StorageDeviceId and copies its InternalId before the base step.
 */
using System.Data.Entity;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class StorageModuleDbRepository : ChangeTrackingEntityDbRepository<StorageModule>, IStorageModuleRepository
    {
        private readonly IStorageDeviceRepository _storageDevices;

        public StorageModuleDbRepository(DbContext context, IStorageDeviceRepository storageDevices) : base(context)
        {
            _storageDevices = storageDevices;
        }

        protected override void UpdateInternalIds(StorageModule item)
        {
            // Unlike StockLocationDbRepository, this overwrites any existing value on every call.
            item.StorageDeviceInternalId = _storageDevices.Get(item.StorageDeviceId).InternalId;
            base.UpdateInternalIds(item);
        }
    }
}
