/*
 * Specializes CustomerMongoEventRepository for PurchasedEvent as IPurchasedEventRepository; adds
 * no members and hands the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.Administration;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class PurchasedEventRepository : CustomerMongoEventRepository<PurchasedEvent>, IPurchasedEventRepository
    {
        public PurchasedEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
