/*
 * Implements IScrapOrderQuantityEventRepository with the shared EventDbRepository logic, over the
 * DbEvent rows whose Type is ScrapOrderQuantityEvent, adding nothing.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class ScrapOrderQuantityEventDbRepository : EventDbRepository<ScrapOrderQuantityEvent>, IScrapOrderQuantityEventRepository
    {
        public ScrapOrderQuantityEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
