/*
 * Read-only service over item-to-stock-location assignment views, with an added query narrowed by
 * device id.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IItemAssignmentStockLocationViewService : IReadOnlyService<ItemAssignmentStockLocationView>
    {
        IQueryable<ItemAssignmentStockLocationView> Get(string deviceId);
    }
}
