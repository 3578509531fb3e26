/*
 * Specializes CustomerMongoEventRepository for PickForTransferEvent as
 * IPickForTransferEventRepository, adding no members and passing the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class PickForTransferEventRepository : CustomerMongoEventRepository<PickForTransferEvent>, IPickForTransferEventRepository
    {
        public PickForTransferEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
