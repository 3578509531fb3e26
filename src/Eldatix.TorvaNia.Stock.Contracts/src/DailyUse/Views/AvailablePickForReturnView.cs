/*
 * Describes one earlier pick that can be returned: who picked it and when, when its loan ends, and
 * the serial number, lot number, status, cost allocation path and tool life of the picked item, on
 * top of the AvailableView data.
 */
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class AvailablePickForReturnView : AvailableView
    {
        public string PickId { get; set; }
        public DateTimeOffset PickedOn { get; set; }
        public string PickedBy { get; set; }
        /// <summary>
        /// Nullable, so a pick without a loan end carries no time here.
        /// </summary>
        public DateTimeOffset? LoanTimeEndsAt { get; set; }
        public string SerialNumber { get; set; }
        public ItemStatus ItemStatus { get; set; }
        public CostAllocationPath CostAllocationPath { get; set; }
        public ToolLifeDefinition ToolLife { get; set; }
        public string SerializedItemInstanceId { get; set; }
        public bool HasSpecialHandling { get; set; }
        public bool HasLotNumbersTracking { get; set; }
        public string LotNumber { get; set; }
    }
}
