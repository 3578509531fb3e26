/*
 * Implements IScrapEventRepository with the shared EventDbRepository logic, over the DbEvent rows
 * whose Type is ScrapEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class ScrapEventDbRepository : EventDbRepository<ScrapEvent>, IScrapEventRepository
    {
        public ScrapEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
