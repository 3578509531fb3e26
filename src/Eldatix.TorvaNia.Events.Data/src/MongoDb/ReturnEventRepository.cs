/*
 * Specializes CustomerMongoEventRepository for ReturnEvent as IReturnEventRepository, adding no
 * members and passing the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class ReturnEventRepository : CustomerMongoEventRepository<ReturnEvent>, IReturnEventRepository
    {
        public ReturnEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
