/*
 * Repository for spare part relations that, while updating internal ids, resolves the item and
 * spare part internal ids from the item repository by their public ids.
 */
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class SparePartRelationDbRepository : ChangeTrackingEntityDbRepository<SparePartRelation>,
        ISparePartRelationRepository
    {
        private readonly IItemRepository _itemRepository;

        public SparePartRelationDbRepository(DbContext dbContext, IItemRepository itemRepository) : base(dbContext)
        {
            _itemRepository = itemRepository;

        }

        protected override void UpdateInternalIds(SparePartRelation item)
        {
            // Only a value of zero or below is looked up, so a positive id already set is kept;
            // with no matching item SingleOrDefault returns the type's default, and more than one
            // match throws.
            item.ItemInternalId = item.ItemInternalId <= 0
                ? _itemRepository.Get().Where(x => x.Id == item.ItemId).Select(x => x.InternalId).SingleOrDefault()
                : item.ItemInternalId;
            item.SparePartInternalId = item.SparePartInternalId <= 0
                ? _itemRepository.Get().Where(x => x.Id == item.SparePartId).Select(x => x.InternalId)
                    .SingleOrDefault()
                : item.SparePartInternalId;
            base.UpdateInternalIds(item);
        }
    }
}
