/*
 * Records how much of an item sits at one stock location. It holds the quantity and locked
 * quantity, serial and lot numbers, an optional maximum, the assignment rule, the last inventory
 * and restock times, and the reason for the latest change. It implements IItemLocationAssignment
 * and authorizes through ItemId as an Item.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemLocationAssignmentView : IAuthorizedViewEntity, IItemLocationAssignment
    {
        public string Id { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
            => new[] { new AuthorizedViewInfo(ItemId, typeof(Item)) };

        public int? Version { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// QuantityLocked is stored separately from Quantity; no relation between the two is
        /// enforced here.
        /// </summary>
        public int QuantityLocked { get; set; }
        public ICollection<string> SerialNumbers { get; set; }
        public int? MaxQuantity { get; set; }
        public LocationAssignmentRule Rule { get; set; }
        public string ItemId { get; set; }
        public Item Item { get; set; }
        public string LocationId { get; set; }
        public StockLocationView Location { get; set; }
        public DateTimeOffset? LastInventory { get; set; }
        public DateTimeOffset? LastRestock { get; set; }
        public ChangeReason? ChangeReason { get; set; }
        public string LotNumber { get; set; }
    }
}
