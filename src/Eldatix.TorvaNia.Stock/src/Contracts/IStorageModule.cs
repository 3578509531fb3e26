using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts
{
    /// <summary>
    /// Storage module as both entities and views show it.
    /// </summary>
    public interface IStorageModule : IIdentifyableType
    {
        string Address { get; set; }
        string ConnectedModuleId { get; set; }
        Dimension DefaultStockLocationDimension { get; set; }
        string Description { get; set; }
        Range FirstDimension { get; set; }
        bool IsControlled { get; set; }
        string Name { get; set; }
        int? Order { get; set; }
        Range SecondDimension { get; set; }
        string StorageDeviceId { get; set; }
    }
}
