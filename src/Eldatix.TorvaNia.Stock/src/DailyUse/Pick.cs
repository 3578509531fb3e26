/*
 * A withdrawal of items that also records returned quantities, chosen cost allocations, a due
 * date, a lot, and its link to a pick list or transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class Pick : Withdraw
    {
        public int? ReturnedQuantity { get; set; }

        /// <summary>
        /// SelectedCostAllocations is serialized, while CostAllocations and ReturnedQuantities
        /// below are marked to be skipped.
        /// </summary>
        public ICollection<SelectedCostAllocation> SelectedCostAllocations { get; set; }

        public DateTimeOffset? DueDate { get; set; }

        public LocationAssignmentRule? ItemState { get; set; }

        public bool AsSparePart { get; set; }

        public bool? AsSinglePick { get; set; }

        public string RelationItemId { get; set; }

        public string TransactionId { get; set; }

        /// <summary>
        /// Navigation to the owning list, skipped in serialization; PickListId and
        /// PickListInternalId carry the link instead.
        /// </summary>
        [IgnoreDataMember]
        public virtual PickList PickList { get; set; }

        public string PickListId { get; set; }

        public int? PickListInternalId { get; set; }
        
        /// <summary>
        /// Alias of ItemState: a value set through either name is read back through the other.
        /// </summary>
        public LocationAssignmentRule? LocationRule
        {
            get => ItemState;
            set { ItemState = value; }
        }

        public string LotNumber { get; set; }

        public int? CreatedIn { get; set; }

        [IgnoreDataMember]
        public virtual ICollection<PickCostAllocation> CostAllocations { get; set; }

        [IgnoreDataMember]
        public virtual ICollection<ReturnedQuantity> ReturnedQuantities { get; set; }

        public override string ToString()
        {
            return $"Pick(itemId={ItemId},stockLocationId={StockLocationId})={Quantity}";
        }
    }
}
