/*
 * Binds an item action to one Cancel entity by wrapping it in a one-element array.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers
{
    public class ActionCancelPair : ItemActionOperationEntityPair<Cancel>
    {
        public ActionCancelPair(ItemActionView itemAction, Cancel entity)
            : base(itemAction, new[] { entity })
        {

        }
    }
}
