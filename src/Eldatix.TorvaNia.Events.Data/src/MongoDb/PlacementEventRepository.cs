/*
 * Specializes CustomerMongoEventRepository for PlacementEvent as IPlacementEventRepository; adds
 * no members and hands the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class PlacementEventRepository : CustomerMongoEventRepository<PlacementEvent>, IPlacementEventRepository
    {
        public PlacementEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
