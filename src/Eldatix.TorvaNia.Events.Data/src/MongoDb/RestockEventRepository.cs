/*
 * Specializes CustomerMongoEventRepository for RestockEvent as IRestockEventRepository, adding no
 * members and passing the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class RestockEventRepository : CustomerMongoEventRepository<RestockEvent>, IRestockEventRepository
    {
        public RestockEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
