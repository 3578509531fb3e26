/*
 * MongoDB store for StockHistory records, taking all its data access from CustomerMongoRepository
 * and adding no members of its own.
 */
using Eldatix.TorvaNia.Infrastructure.MongoDB;
using Eldatix.TorvaNia.Stock.Administration.Reports;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration.MongoDb
{
    sealed class StockHistoryMongoDbRepository : CustomerMongoRepository<StockHistory>, IStockHistoryRepository
    {
        public StockHistoryMongoDbRepository(IMongoClient mongoDbClient)
            : base(mongoDbClient)
        { }
    }
}
