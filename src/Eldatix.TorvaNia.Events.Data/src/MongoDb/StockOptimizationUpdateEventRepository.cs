/*
 * Specializes CustomerMongoEventRepository for StockOptimizationUpdateEvent as
 * IStockOptimizationUpdateEventRepository; it adds no members and simply hands the Mongo client to
 * the base.
 */
namespace Eldatix.TorvaNia.Events.Data.MongoDb
{    
    using Contracts;
    using Contracts.Administration;
    using Contracts.Repositories;
    using Infrastructure.MongoDB;

    internal class StockOptimizationUpdateEventRepository : CustomerMongoEventRepository<StockOptimizationUpdateEvent>, IStockOptimizationUpdateEventRepository
    {
        public StockOptimizationUpdateEventRepository(IMongoClient mongoClient) : base(mongoClient)
        {
        }
    }
}
