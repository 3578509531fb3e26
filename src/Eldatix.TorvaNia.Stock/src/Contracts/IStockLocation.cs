using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts
{
    /// <summary>
    /// Stock location as both entities and views show it.
    /// </summary>
    public interface IStockLocation : IIdentifyableType
    {
        LocationCreationType? CreationType { get; set; }
        Dimension Dimension { get; set; }
        bool HandlingRecycle { get; set; }
        bool IsThrough { get; set; }
        string Name { get; set; }
        StockLocationOffset Offset { get; set; }
        StockLocationScale Scale { get; set; }
        StockLocationStatus Status { get; set; }
        string StorageDeviceId { get; set; }
        string StorageModuleId { get; set; }
        int? X { get; set; }
        int? Y { get; set; }
        int? Z { get; set; }
    }
}
