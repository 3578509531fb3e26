/*
 * Item action operation that adds nothing but a ToString naming the item and stock location.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class PickForService : ItemActionOperation
    {
        public override string ToString()
        {
            return $"PickForService(itemId={ItemId},stockLocationId={StockLocationId})";
        }
    }
}
