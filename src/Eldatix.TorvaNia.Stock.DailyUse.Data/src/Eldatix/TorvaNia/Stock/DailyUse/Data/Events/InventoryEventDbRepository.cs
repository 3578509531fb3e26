/*
 * Implements IInventoryEventRepository with the shared EventDbRepository logic, over the DbEvent
 * rows whose Type is InventoryEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class InventoryEventDbRepository : EventDbRepository<InventoryEvent>, IInventoryEventRepository
    {
        public InventoryEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
