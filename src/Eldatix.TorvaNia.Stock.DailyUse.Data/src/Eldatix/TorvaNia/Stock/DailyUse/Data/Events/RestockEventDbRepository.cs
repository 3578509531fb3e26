/*
 * Implements IRestockEventRepository with the shared EventDbRepository logic, over the DbEvent
 * rows whose Type is RestockEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class RestockEventDbRepository : EventDbRepository<RestockEvent>, IRestockEventRepository
    {
        public RestockEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
