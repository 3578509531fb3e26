/*
 * Persists item notifications, filling in the item's internal key on add and on update by loading
 * the item through the item repository. It also finds a notification by its item id.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class ItemNotificationRepository : ChangeTrackingEntityDbRepository<ItemNotification>, IItemNotificationRepository
    {
        private readonly IItemRepository _itemRepository;
        private readonly DbContext _dataContext;

        public ItemNotificationRepository(DbContext context, IItemRepository itemRepository) : base(context)
        {
            _itemRepository = itemRepository;
            _dataContext = context;
        }

        public override void Add(ItemNotification itemNotification)
        {
            // If no item has that ItemId, ItemInternalId keeps whatever value it already had.
            var item = _itemRepository.Get(itemNotification.ItemId);
            if (item != null)
            {
                itemNotification.ItemInternalId = item.InternalId;
            }

            base.Add(itemNotification);
        }

        public ItemNotification GetByItemId(string itemId)
        {
            // Reads the set directly rather than through Get(), eager-loading Item. If more than
            // one notification exists for the item, SingleOrDefault throws.
            return _dataContext.Set<ItemNotification>().Include(i => i.Item).SingleOrDefault(x => x.ItemId == itemId);
        }

        public override bool Update(ItemNotification itemNotification, string id)
        {
            // This is the same lookup as in Add, so an update that changes ItemId also moves the
            // internal key.
            var item = _itemRepository.Get(itemNotification.ItemId);
            if (item != null)
            {
                itemNotification.ItemInternalId = item.InternalId;
            }

            return base.Update(itemNotification, id);
        }
    }
}
