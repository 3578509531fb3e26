/*
 * Module summary with address, control flag, location count and location list; the count is stored
 * apart from the list, so the two can differ.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class StorageModuleInfoView
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public bool HasStockLocations { get; set; }
        public bool IsControlled { get; set; }
        public int LocationsCount { get; set; }
        public List<StockLocationInfoView> StockLocations { get; set; }
    }
}
