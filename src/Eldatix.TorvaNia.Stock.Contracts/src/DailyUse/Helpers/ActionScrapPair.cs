/*
 * Binds an item action to one Scrap entity by wrapping it in a one-element array.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers
{
    public class ActionScrapPair : ItemActionOperationEntityPair<Scrap>
    {
        public ActionScrapPair(ItemActionView itemAction, Scrap entity)
            : base(itemAction, new[] { entity })
        {
        }        
    }
}
