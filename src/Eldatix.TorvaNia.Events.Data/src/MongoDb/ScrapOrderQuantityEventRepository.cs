/*
 * Specializes CustomerMongoEventRepository for ScrapOrderQuantityEvent as
 * IScrapOrderQuantityEventRepository, adding no members and passing the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class ScrapOrderQuantityEventRepository : CustomerMongoEventRepository<ScrapOrderQuantityEvent>, IScrapOrderQuantityEventRepository
    {
        public ScrapOrderQuantityEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
