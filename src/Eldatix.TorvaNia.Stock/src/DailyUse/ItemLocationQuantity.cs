/*
 * Quantity, last inventory and restock times, and change reason for one item location assignment,
 * linked by internal and public ids and a navigation property.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class ItemLocationQuantity : DailyUseEntity
    {
        public int ItemLocationAssignmentInternalId { get; set; }
        public string ItemLocationAssignmentId { get; set; }
        public virtual ItemLocationAssignment ItemLocationAssignment { get; set; }
       
        public int Quantity { get; set; }
        public DateTimeOffset? LastInventory { get; set; }
        public DateTimeOffset? LastRestock { get; set; }
        public ChangeReason ChangeReason { get; set; }

        public override string ToString()
        {
            // Uses null-conditional access, so a missing assignment prints empty location and item
            // ids instead of throwing.
            return $"ItemLocationQuantity(LocationId={this.ItemLocationAssignment?.LocationId},ItemId={this.ItemLocationAssignment?.ItemId},Quantity={Quantity})";
        }
    }
}
