/*
 * Extends read-only StockHistory access with an async bulk upsert of an array reporting a boolean,
 * and deletion by id.
 */
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Administration.Reports;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IStockHistoryService : IReadOnlyService<StockHistory>
    {
        Task<bool> BulkUpsertAsync(StockHistory[] stockHistories);

        bool Delete(string id);
    }
}
