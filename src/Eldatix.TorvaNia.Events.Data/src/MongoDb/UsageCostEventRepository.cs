/*
 * Specializes CustomerMongoEventRepository for UsageCostEvent as IUsageCostEventRepository; adds
 * no members and hands the Mongo client to the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.DailyUse;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class UsageCostEventRepository : CustomerMongoEventRepository<UsageCostEvent>, IUsageCostEventRepository
    {
        public UsageCostEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
