/*
 * Flat form of one item action line. It carries ItemAction's item, device, quantity, price, unit
 * and rule fields and its list id, but not the internal list key, the List navigation,
 * LineReference or RequestedDeliveryDate.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class DailyUseItemAction : DailyUseEntity {
        public string ItemActionListId { get; set; }
        public string ItemId { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string SerialNumber { get; set; }
        public int TotalQuantity { get; set; }
        /// <summary>
        /// These counts are nullable so that absence can be told apart from zero; TotalQuantity is
        /// not nullable and defaults to 0.
        /// </summary>
        public int? AvailableQuantity { get; set; }
        public int? ReceivedQuantity { get; set; }
        public int? NotReceivedQuantity { get; set; }
        public int? RestockedQuantity { get; set; }
        public decimal? TotalPrice { get; set; }
        public decimal? PurchaseTotalPrice { get; set; }
        public decimal? PurchaseTotalGrossPrice { get; set; }
        public QuantityUnits Units { get; set; }
        public LocationAssignmentRule? Rule { get; set; }
        public int? LineNumber { get; set; }

        public override string ToString() {
            return $"DailyUseItemAction(ItemId={ItemId}, ActionListId={ItemActionListId})";
        }
    }
}
