/*
 * Gives GoodsReceivedEvent documents the shared event repository behaviour, which stamps creation
 * and update times, and exposes it as IGoodsReceivedEventRepository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure.MongoDB;

namespace Eldatix.TorvaNia.Events.Data.MongoDb
{
    class GoodsReceivedEventRepository : CustomerMongoEventRepository<GoodsReceivedEvent>, IGoodsReceivedEventRepository
    {
        public GoodsReceivedEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
