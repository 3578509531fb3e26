/*
 * Binds an item action to its Restock entities and also records an ItemActionType, which the
 * constructor sets and which is read-only outside the class.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers
{
    public class ActionRestockTriplet : ItemActionOperationEntityPair<Restock>
    {
        public ItemActionType Type { get; private set; }

        public ActionRestockTriplet(ItemActionView itemAction, IReadOnlyCollection<Restock> entities, ItemActionType type)
            : base(itemAction, entities)
        {
            Type = type;
        }
    }
}
