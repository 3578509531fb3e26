/*
 * Tray stock location with module and device links, version, nullable X, Y and Z position,
 * dimension, scale, offset, creation type and status. Unlike the general stock location view,
 * Status is nullable here and CreationType is not.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class TrayStockLocationView
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string StorageModuleId { get; set; }
        public string StorageDeviceId { get; set; }
        public int? Version { get; set; }
        public int? X { get; set; }
        public int? Y { get; set; }
        public int? Z { get; set; }
        public Dimension Dimension { get; set; }
        public StockLocationScale Scale { get; set; }
        public StockLocationOffset Offset { get; set; }
        public LocationCreationType CreationType { get; set; }
        public StockLocationStatus? Status { get; set; }
    }
}
