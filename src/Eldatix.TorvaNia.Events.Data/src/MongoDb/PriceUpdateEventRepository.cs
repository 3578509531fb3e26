/*
 * Specializes CustomerMongoEventRepository for PriceUpdateEvent as IPriceUpdateEventRepository;
 * adds no members and hands the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class PriceUpdateEventRepository : CustomerMongoEventRepository<PriceUpdateEvent>, IPriceUpdateEventRepository
    {
        public PriceUpdateEventRepository(IMongoClient mongoDbClient) : base(mongoDbClient)
        {
        }
    }
}
