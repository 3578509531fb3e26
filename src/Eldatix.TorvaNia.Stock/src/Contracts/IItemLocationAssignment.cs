using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts
{
    /// <summary>
    /// Assignment of an item to a stock location as both entities and views show it.
    /// </summary>
    public interface IItemLocationAssignment : IIdentifyableType
    {
        ChangeReason? ChangeReason { get; set; }
        string ItemId { get; set; }
        DateTimeOffset? LastInventory { get; set; }
        DateTimeOffset? LastRestock { get; set; }
        string LocationId { get; set; }
        string LotNumber { get; set; }
        int? MaxQuantity { get; set; }
        int Quantity { get; set; }
        LocationAssignmentRule Rule { get; set; }
    }
}
