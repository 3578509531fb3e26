/*
 * Quantities and prices for one item action, referenced by ItemActionId and optionally by a serial
 * number; the class implements ISoftDeleteEntity.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class ItemActionQuantity : DailyUseChangeSensitiveEntity, ISoftDeleteEntity
    {
        public string SerialNumber { get; set; }
        /// <summary>
        /// Every quantity and price is nullable here, unlike ItemAction, where TotalQuantity always
        /// has a value, so each one can be left unset.
        /// </summary>
        public int? TotalQuantity { get; set; }
        public int? RestockedQuantity { get; set; }
        public int? AvailableQuantity { get; set; }
        public int? ReceivedQuantity { get; set; }
        public int? NotReceivedQuantity { get; set; }
        public decimal? TotalPrice { get; set; }
        public decimal? PurchaseTotalPrice { get; set; }
        public decimal? PurchaseTotalGrossPrice { get; set; }
        public string ItemActionId { get; set; }

        public override string ToString()
        {
            return
                $"ItemActionQuantity(ItemActionId={ItemActionId},Total={TotalQuantity},Available={AvailableQuantity})";
        }
    }
}
