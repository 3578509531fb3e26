/*
 * Daily-use operation for a withdrawal; its only own code is a ToString showing the item and stock
 * location ids.
 */
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class Withdraw : DailyUseOperationEntity
    {
        public override string ToString()
        {
            return $"Withdraw(itemId={ItemId},stockLocationId={StockLocationId})";
        }
    }
}
