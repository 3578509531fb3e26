/*
 * Implements IPurchasedEventRepository with the shared EventDbRepository logic, over the DbEvent
 * rows whose Type is PurchasedEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class PurchasedEventDbRepository : EventDbRepository<PurchasedEvent>, IPurchasedEventRepository
    {
        public PurchasedEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
