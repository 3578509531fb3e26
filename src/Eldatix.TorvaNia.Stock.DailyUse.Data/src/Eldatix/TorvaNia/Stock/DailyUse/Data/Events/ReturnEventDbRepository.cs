/*
 * Implements IReturnEventRepository with the shared EventDbRepository logic, over the DbEvent rows
 * whose Type is ReturnEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class ReturnEventDbRepository : EventDbRepository<ReturnEvent>, IReturnEventRepository
    {
        public ReturnEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
