/*
 * Item action operation with no fields of its own; ToString names the item and stock location.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class PickForTransfer : ItemActionOperation {
        public override string ToString() {
            return $"PickForTransfer(itemId={ItemId},stockLocationId={StockLocationId})";
        }
    }
}
