/*
 * Implements IRecycleEventRepository with the shared EventDbRepository logic, over the DbEvent
 * rows whose Type is RecycleEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class RecycleEventDbRepository : EventDbRepository<RecycleEvent>, IRecycleEventRepository
    {
        public RecycleEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
