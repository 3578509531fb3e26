/*
 * Repository for CancelOrderQuantityEvent records that adds no members of its own and passes its
 * DbContext unchanged to the generic EventDbRepository base.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class CancelOrderQuantityEventDbRepository : EventDbRepository<CancelOrderQuantityEvent>,
        ICancelOrderQuantityEventRepository
    {
        public CancelOrderQuantityEventDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }
    }
}
