/*
 * Item action operation for received goods, adding a total quantity and three optional price
 * totals to the inherited list and vendor context.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class GoodsReceived : ItemActionOperation {
        public int TotalQuantity { get; set; }
        public decimal? TotalPrice { get; set; }
        public decimal? PurchaseTotalPrice { get; set; }
        public decimal? PurchaseTotalGrossPrice { get; set; }

        public override string ToString() {
            return $"GoodsReceived(itemId={ItemId},stockLocationId={StockLocationId})";
        }
    }
}
