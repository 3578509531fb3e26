/*
 * Passes deletes and queries on stock history straight to the repository. Batches go through the
 * repository's own async bulk upsert when it has one; otherwise each record's id is looked up, and
 * the record is then updated or added.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Administration.Reports;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed class StockHistoryService : IStockHistoryService
    {
        private readonly IStockHistoryRepository _stockHistoryRepository;

        public StockHistoryService(IStockHistoryRepository stockHistoryRepository)
        {
            _stockHistoryRepository = stockHistoryRepository;
        }

        public bool Delete(string id)
        {
            return _stockHistoryRepository.Delete(id);
        }

        public IQueryable<StockHistory> Get()
        {
            return _stockHistoryRepository.Get();
        }

        public System.Threading.Tasks.Task<bool> BulkUpsertAsync(StockHistory[] stockHistories)
        {
            // Only repositories that also implement the async bulk interface take the whole batch
            // in one call, with the array copied to a list for it.
            if (_stockHistoryRepository is Eldatix.TorvaNia.Infrastructure.IAsyncCustomerRepository<StockHistory>)
                return (_stockHistoryRepository as Eldatix.TorvaNia.Infrastructure.IAsyncCustomerRepository<StockHistory>).BulkUpsertAsync(stockHistories.ToList());
            else
            {
                // This fallback runs synchronously, so an exception from one record escapes before
                // any task is returned, and earlier records stay written.
                foreach (var stockHistory in stockHistories)
                {
                    this.InsertOrReplace(stockHistory);
                }
                return System.Threading.Tasks.Task.FromResult(true);
            }
        }
        private StockHistory Get(string id)
        {
            // SingleOrDefault throws if two records share the id.
            return _stockHistoryRepository.Get().Where(e => e.Id == id).AsEnumerable().SingleOrDefault();
        }

        private void InsertOrReplace(StockHistory stockHistory)
        {
            var entity = this.Get(stockHistory.Id);

            // A missing record, or one whose id is null, is added rather than updated.
            if (entity?.Id != null)
            {
                _stockHistoryRepository.Update(stockHistory, stockHistory.Id);
            }
            else
            {
                _stockHistoryRepository.Add(stockHistory);
            }
        }
    }
}
