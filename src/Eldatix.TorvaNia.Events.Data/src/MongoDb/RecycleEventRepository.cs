/*
 * Specializes CustomerMongoEventRepository for RecycleEvent as IRecycleEventRepository, adding no
 * members and passing the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class RecycleEventRepository : CustomerMongoEventRepository<RecycleEvent>, IRecycleEventRepository
    {
        public RecycleEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
