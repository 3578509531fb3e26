/*
 * Flat form of an item placed at a stock location, keyed by ItemId and LocationId. It holds the
 * quantity, an optional max, the assignment rule, a lot number, and the last inventory and restock
 * times.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class DailyUseItemLocationAssignment : DailyUseChangeSensitiveEntity, IAuthorizedViewEntity, IItemLocationAssignment {
        public int Quantity { get; set; }
        public int? MaxQuantity { get; set; }
        public LocationAssignmentRule Rule { get; set; }

        public string ItemId { get; set; }
        public string LocationId { get; set; }
        public DateTimeOffset? LastInventory { get; set; }
        public DateTimeOffset? LastRestock { get; set; }
        /// <summary>
        /// Nullable here, while ItemLocationQuantity's ChangeReason is not, so this record may
        /// carry no reason at all.
        /// </summary>
        public ChangeReason? ChangeReason { get; set; }
        public string LotNumber { get; set; }

        /// <summary>
        /// Yields only the item; LocationId is not reported.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo() {
            yield return new AuthorizedViewInfo(ItemId, typeof(Item));
        }

        public override string ToString() {
            return $"DailyUseItemLocationAssignment(LocationId={LocationId},ItemId={ItemId})";
        }
    }
}
