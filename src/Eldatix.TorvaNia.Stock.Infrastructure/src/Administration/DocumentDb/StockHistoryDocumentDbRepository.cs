using Eldatix.TorvaNia.Events.Contracts.Repositories;
using Eldatix.TorvaNia.Infrastructure.DocumentDB;
using Eldatix.TorvaNia.Stock.Administration.Reports;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration.DocumentDb
{
    /// <summary>
    /// Stock history in the Cosmos DB "stock-history" collection, used when MongoDB is not
    /// configured. All behaviour comes from CustomerDocumentDbRepository.
    /// </summary>
    sealed class StockHistoryDocumentDbRepository : CustomerDocumentDbRepository<StockHistory>, IStockHistoryRepository
    {
        public StockHistoryDocumentDbRepository(IDocumentDbClientFactory clientFactory)
            : base(clientFactory, CosmosCollections.StockHistory)
        { }
    }
}
