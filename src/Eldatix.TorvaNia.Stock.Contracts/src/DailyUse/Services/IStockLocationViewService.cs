/*
 * Reads hardware stock location views for a device, either one view by location id or all of them
 * as a composable query.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IStockLocationViewService
    {
        HardwareStockLocationView GetStockLocationView(string deviceId, string locationId);
        IQueryable<HardwareStockLocationView> Get(string deviceId);
    }
}
