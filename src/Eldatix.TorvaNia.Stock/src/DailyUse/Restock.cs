/*
 * Item action operation that adds a lot number; ToString names the item and stock location.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class Restock : ItemActionOperation {
        public string LotNumber { get; set; }

        public override string ToString() {
            return $"Restock(itemId={ItemId},stockLocationId={StockLocationId})";
        }
    }
}
