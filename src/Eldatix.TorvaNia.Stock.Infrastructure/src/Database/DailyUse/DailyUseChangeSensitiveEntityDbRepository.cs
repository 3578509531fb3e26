/*
 * Marks each daily-use entity handled here as pending synchronization whenever its internal ids
 * are updated, then leaves the rest of that step to the deletable base.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public abstract class DailyUseChangeSensitiveEntityDbRepository<T> : DailyUseDeletableEntityDbRepository<T> 
        where T : DailyUseChangeSensitiveEntity
    {
        protected DailyUseChangeSensitiveEntityDbRepository(DbContext context) : base(context)
        {
        }

        protected override void UpdateInternalIds(T item)
        {
            item.PendingSynchronization = true;
            base.UpdateInternalIds(item);
        }
    }
}
