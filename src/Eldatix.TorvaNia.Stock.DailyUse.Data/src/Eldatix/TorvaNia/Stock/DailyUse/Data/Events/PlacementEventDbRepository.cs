/*
 * Implements IPlacementEventRepository with the shared EventDbRepository logic, over the DbEvent
 * rows whose Type is PlacementEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class PlacementEventDbRepository : EventDbRepository<PlacementEvent>, IPlacementEventRepository
    {
        public PlacementEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
