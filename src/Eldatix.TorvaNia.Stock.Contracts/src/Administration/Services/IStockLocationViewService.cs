/*
 * Declares one query exposing stock locations as composable IQueryable StockLocationListView rows.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IStockLocationViewService
    {
        IQueryable<StockLocationListView> GetListView();
    }
}
