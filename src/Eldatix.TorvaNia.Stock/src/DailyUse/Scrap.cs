/*
 * A kind of return that adds a reason, reference, item action list, vendor, action type, total
 * price and pick id; ToString shows the item and the reason.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class Scrap : Return {
        public string Reason { get; set; }
        public string Reference { get; set; }
        public string ItemActionListId { get; set; }
        public string VendorId { get; set; }
        public ItemActionType? ItemActionType { get; set; }
        public decimal? TotalPrice { get; set; }
        public string PickId { get; set; }

        public override string ToString() {
            return $"Scrap(ItemId={ItemId},Reason={Reason})";
        }
    }
}
