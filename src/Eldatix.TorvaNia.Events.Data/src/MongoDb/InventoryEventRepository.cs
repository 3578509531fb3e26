/*
 * Gives InventoryEvent documents the shared event repository behaviour, which stamps creation and
 * update times, and exposes it as IInventoryEventRepository.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure.MongoDB;

namespace Eldatix.TorvaNia.Events.Data.MongoDb
{
    class InventoryEventRepository : CustomerMongoEventRepository<InventoryEvent>, IInventoryEventRepository
    {
        public InventoryEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
