/*
 * Persists assignments of items to stock locations through the change-tracking base. Before the
 * base update, it turns the location and item string ids into internal keys.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class ItemLocationAssignmentDbRepository : ChangeTrackingEntityDbRepository<ItemLocationAssignment>, IItemLocationAssignmentRepository
    {
        private readonly IStockLocationRepository _stockLocationRepository;
        private readonly IItemRepository _itemRepository;

        public ItemLocationAssignmentDbRepository(DbContext context, 
            IStockLocationRepository stockLocationRepository,
            IItemRepository itemRepository) : base(context)
        {
            _stockLocationRepository = stockLocationRepository;
            _itemRepository = itemRepository;
        }

        protected override void UpdateInternalIds(ItemLocationAssignment item)
        {
            // Each key is queried only while it is zero or negative: e.g. LocationInternalId 0
            // with LocationId "L1" takes L1's InternalId, while 5 stays 5. SingleOrDefault throws
            // if several rows share the same Id.
            item.LocationInternalId = 
                item.LocationInternalId <= 0 
                    ? _stockLocationRepository.Get().Where(x => x.Id == item.LocationId).Select(x => x.InternalId).SingleOrDefault() 
                    : item.LocationInternalId;

            item.ItemInternalId = 
                item.ItemInternalId <= 0 
                    ? _itemRepository.Get().Where(x => x.Id == item.ItemId).Select(x => x.InternalId).SingleOrDefault() 
                    : item.ItemInternalId;

            base.UpdateInternalIds(item);
        }
    }
}
