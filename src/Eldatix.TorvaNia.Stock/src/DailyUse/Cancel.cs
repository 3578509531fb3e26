/*
 * Operation record for cancelling an item action, carrying the list, vendor, action type and total
 * price alongside the inherited item, quantity and serial fields.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class Cancel : DailyUseOperationEntity {
        public string Reference { get; set; }
        public string ItemActionListId { get; set; }
        public string VendorId { get; set; }
        public ItemActionType? ItemActionType { get; set; }
        public decimal? TotalPrice { get; set; }

        public override string ToString() {
            return $"Cancel(ItemId={ItemId},ItemActionListId={ItemActionListId})";
        }
    }
}
