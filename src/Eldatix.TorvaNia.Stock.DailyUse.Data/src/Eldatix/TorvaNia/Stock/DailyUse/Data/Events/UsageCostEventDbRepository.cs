/*
 * Implements IUsageCostEventRepository with the shared EventDbRepository logic, over the DbEvent
 * rows whose Type is UsageCostEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class UsageCostEventDbRepository : EventDbRepository<UsageCostEvent>, IUsageCostEventRepository
    {
        public UsageCostEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
