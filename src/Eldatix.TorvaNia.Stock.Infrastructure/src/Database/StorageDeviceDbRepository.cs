/*
 * Repository for storage devices whose internal-id step looks up the owning device by DeviceId and
 * copies its InternalId before the base step.
 */
using System.Data.Entity;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class StorageDeviceDbRepository : ChangeTrackingEntityDbRepository<StorageDevice>, IStorageDeviceRepository
    {
        private readonly IDeviceRepository _deviceRepository;

        public StorageDeviceDbRepository(DbContext context, IDeviceRepository deviceRepository) : base(context)
        {
            _deviceRepository = deviceRepository;
        }

        protected override void UpdateInternalIds(StorageDevice item)
        {
            // Recomputed on every call, with no check for a value already set.
            item.DeviceInternalId = _deviceRepository.Get(item.DeviceId).InternalId;
            base.UpdateInternalIds(item);
        }
    }
}
