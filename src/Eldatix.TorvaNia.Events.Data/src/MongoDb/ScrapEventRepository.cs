/*
 * Specializes CustomerMongoEventRepository for ScrapEvent as IScrapEventRepository, adding no
 * members and passing the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class ScrapEventRepository : CustomerMongoEventRepository<ScrapEvent>, IScrapEventRepository
    {
        public ScrapEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
