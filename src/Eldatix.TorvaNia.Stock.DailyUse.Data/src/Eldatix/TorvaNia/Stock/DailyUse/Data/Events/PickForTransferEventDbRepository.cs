/*
 * Implements IPickForTransferEventRepository with the shared EventDbRepository logic, over the
 * DbEvent rows whose Type is PickForTransferEvent, adding nothing.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class PickForTransferEventDbRepository : EventDbRepository<PickForTransferEvent>, IPickForTransferEventRepository
    {
        public PickForTransferEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
