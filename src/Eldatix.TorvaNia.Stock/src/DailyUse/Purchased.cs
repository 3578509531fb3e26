/*
 * Item action operation with no fields of its own; ToString shows the item and list id.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse {
    public class Purchased : ItemActionOperation {
        public override string ToString() {
            return $"Purchased(itemId={ItemId},orderId={ItemActionListId}";
        }
    }
}
