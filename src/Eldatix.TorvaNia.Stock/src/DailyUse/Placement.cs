/*
 * Plain operation with only the shared fields; ToString names the item and stock location.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class Placement : DailyUseOperationEntity {
        public override string ToString() {
            return $"Placement(itemId={ItemId},stockLocationId={StockLocationId})";
        }
    }
}
