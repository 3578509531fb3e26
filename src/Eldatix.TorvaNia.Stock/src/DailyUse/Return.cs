/*
 * Operation that returns items, carrying the cost allocation path, the source picks and handling
 * group, a lot number, and a free-text return type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class Return : DailyUseOperationEntity
    {
        public CostAllocationPath CostAllocationPath { get; set; }

        /// <summary>
        /// Stored as a string rather than an enum, so values outside TypeOfReturns are not rejected
        /// here.
        /// </summary>
        public string TypeOfReturn { get; set; }

        /// <summary>
        /// The return kinds TypeOfReturn names besides the location assignment rules.
        /// </summary>
        public enum TypeOfReturns
        {
            Recycle
        }

        public ReturnSource Source { get; set; }

        [IgnoreDataMember]
        public virtual ICollection<ReturnCostAllocation> CostAllocations { get; set; }

        public string LotNumber { get; set; }

        public override string ToString()
        {
            return $"Return(itemId={ItemId},stockLocationId={StockLocationId})";
        }
    }
}
