/*
 * Repository for stock locations that fills storage device and module internal ids from public ids
 * via two settable repository properties.
 */
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class StockLocationDbRepository : ChangeTrackingEntityDbRepository<StockLocation>, IStockLocationRepository
    {
        /// <summary>
        /// Both repository properties are read by UpdateInternalIds, so they must be assigned
        /// before that step runs.
        /// </summary>
        public IStorageDeviceRepository StorageDeviceRepository { get; set; }
        public IStorageModuleRepository StorageModuleRepository { get; set; }

        public StockLocationDbRepository(DbContext context) : base(context)
        {
        }
        
        protected override void UpdateInternalIds(StockLocation item)
        {
            // Looked up only when zero or below; otherwise the existing value is kept.
            item.StorageDeviceInternalId = item.StorageDeviceInternalId <= 0
                ? StorageDeviceRepository.Get().Where(x => x.Id == item.StorageDeviceId).Select(x => x.InternalId).SingleOrDefault()
                : item.StorageDeviceInternalId;
            // The module id is optional: once StorageModuleInternalId has a value it is left
            // alone, and a null StorageModuleId stores null.
            if (!item.StorageModuleInternalId.HasValue)
            {
                item.StorageModuleInternalId = item.StorageModuleId == null ? (int?)null : StorageModuleRepository.Get().Where(x =>
                        x.Id == item.StorageModuleId)
                    .Select(x => x.InternalId).SingleOrDefault();
            }
            base.UpdateInternalIds(item);
        }
    }
}
