/*
 * Abstract base that ties an item action view to entities of one DailyUseOperationEntity subtype.
 * Only the constructor sets both values, through private setters, and it keeps the collection
 * reference rather than copying it.
 */
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers
{
    public abstract class ItemActionOperationEntityPair<TEntity> where TEntity : DailyUseOperationEntity
    {
        public ItemActionView ItemAction { get; private set; }
        public IReadOnlyCollection<TEntity> Entities { get; private set; }

        public ItemActionOperationEntityPair(ItemActionView itemAction, IReadOnlyCollection<TEntity> entities)
        {
            ItemAction = itemAction;
            Entities = entities;
        }
    }
}
