/*
 * Read-only lookups of item action views, each passing a different filter set to the shared Query
 * method, so one entry point builds every result.
 */
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionService : IItemActionService, IReadOnlyService<ItemActionView>
    {
        public ItemActionView GetView(string id)
        {
            // SingleOrDefault gives null when no view has this id and throws if more than one
            // matches.
            return Query(ids: new[] { id }).SingleOrDefault();
        }

        public IQueryable<ItemActionView> GetViews(string itemActionListId, string itemId)
        {
            return Query(itemActionListId: itemActionListId, itemId: itemId);
        }

        public IQueryable<ItemActionView> GetViews(string[] Ids)
        {
            return Query(ids: Ids);
        }

        public IQueryable<ItemActionView> Get()
        {
            return Query();
        }
    }
}
