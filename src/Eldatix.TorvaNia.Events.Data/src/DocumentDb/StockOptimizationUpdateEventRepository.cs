namespace Eldatix.TorvaNia.Events.Data.DocumentDb
{
    using Eldatix.TorvaNia.Events.Contracts.Administration;
    using Eldatix.TorvaNia.Events.Contracts.Repositories;
    using Eldatix.TorvaNia.Infrastructure.DocumentDB;

    class StockOptimizationUpdateEventRepository : CustomerDocumentDbEventRepository<StockOptimizationUpdateEvent>, IStockOptimizationUpdateEventRepository
    {
        public StockOptimizationUpdateEventRepository(IDocumentDbClientFactory clientFactory) : base(clientFactory, CosmosCollections.StockOptimization)
        {
        }
    }
}
