/*
 * Implements ISystemEventRepository publicly with the shared EventDbRepository logic, over DbEvent
 * rows whose Type is SystemEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    public class SystemEventDbRepository : EventDbRepository<SystemEvent>, ISystemEventRepository
    {
        public SystemEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
