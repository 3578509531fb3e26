/*
 * Binds an item action to a read-only collection of PickForService entities and hands that
 * collection reference to the base class unchanged.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers
{
    public class ActionPickForServicePair : ItemActionOperationEntityPair<PickForService>
    {
        public ActionPickForServicePair(ItemActionView itemAction, IReadOnlyCollection<PickForService> entities)
            : base(itemAction, entities)
        {

        }
    }
}
