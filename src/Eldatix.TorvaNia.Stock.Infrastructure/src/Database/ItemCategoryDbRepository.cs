/*
 * Persists item categories through the change-tracking base. Before the base update runs, it turns
 * the parent's string id into that parent's internal key.
 */
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class ItemCategoryDbRepository : ChangeTrackingEntityDbRepository<ItemCategory>,
        IItemCategoryRepository
    {
        public ItemCategoryDbRepository(DbContext dbContext) : base(dbContext)
        {
        }

        protected override void UpdateInternalIds(ItemCategory item)
        {
            // A positive ParentInternalId is kept. Otherwise a blank ParentId gives null, and a
            // non-blank one has its InternalId queried by Id: e.g. 0 with ParentId "P1" takes P1's
            // key.
            item.ParentInternalId = item.ParentInternalId == null || item.ParentInternalId <= 0 
                ? string.IsNullOrWhiteSpace(item.ParentId) 
                    ? (int?)null 
                    : Get().Where(x => x.Id == item.ParentId).Select(x => x.InternalId).SingleOrDefault() 
                : item.ParentInternalId;

            base.UpdateInternalIds(item);
        }
    }
}
