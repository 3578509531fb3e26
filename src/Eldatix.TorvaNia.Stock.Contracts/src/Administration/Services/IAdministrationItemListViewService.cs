/*
 * Declares one query that turns an ItemFilter into a read-only collection of ItemListView rows.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationItemListViewService
    {
        IReadOnlyCollection<ItemListView> GetItewListView(ItemFilter filter);
    }
}
