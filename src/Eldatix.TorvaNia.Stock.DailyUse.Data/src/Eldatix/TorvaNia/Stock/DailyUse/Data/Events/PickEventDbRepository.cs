/*
 * Implements IPickEventRepository with the shared EventDbRepository logic, over the DbEvent rows
 * whose Type is PickEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class PickEventDbRepository : EventDbRepository<PickEvent>, IPickEventRepository
    {
        public PickEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
