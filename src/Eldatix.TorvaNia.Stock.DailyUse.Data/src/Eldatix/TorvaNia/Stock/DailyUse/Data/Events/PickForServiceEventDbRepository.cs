/*
 * Implements IPickForServiceEventRepository with the shared EventDbRepository logic, over the
 * DbEvent rows whose Type is PickForServiceEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class PickForServiceEventDbRepository : EventDbRepository<PickForServiceEvent>, IPickForServiceEventRepository
    {
        public PickForServiceEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
