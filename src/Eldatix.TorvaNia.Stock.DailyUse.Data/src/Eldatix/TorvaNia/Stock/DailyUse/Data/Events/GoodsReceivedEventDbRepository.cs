/*
 * Implements IGoodsReceivedEventRepository with the shared EventDbRepository logic, over the
 * DbEvent rows whose Type is GoodsReceivedEvent.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Events
{
    internal class GoodsReceivedEventDbRepository : EventDbRepository<GoodsReceivedEvent>, IGoodsReceivedEventRepository
    {
        public GoodsReceivedEventDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
