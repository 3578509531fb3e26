using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Administration.Reports;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by StockHistoryMongoDbRepository.
    /// </summary>
    public interface IStockHistoryRepository : IRepository<StockHistory>
    {
    }
}
