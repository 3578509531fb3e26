/*
 * Declares the item service contract: the generic entity operations plus a category-scoped,
 * filtered item query.
 */
using Eldatix.TorvaNia.Domain.Services;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    public interface IItemService :
        IEntityService<Item>
    {
        IQueryable<Item> GetItemsFromCategory(ItemFilter filter);
    }
}
