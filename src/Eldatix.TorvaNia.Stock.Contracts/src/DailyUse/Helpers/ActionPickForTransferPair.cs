/*
 * Binds an item action to a read-only collection of PickForTransfer entities; the base class
 * stores that collection reference as given.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers
{
    public class ActionPickForTransferPair : ItemActionOperationEntityPair<PickForTransfer>
    {
        public ActionPickForTransferPair(ItemActionView itemAction, IReadOnlyCollection<PickForTransfer> entities)
            : base(itemAction, entities)
        {

        }
    }
}
