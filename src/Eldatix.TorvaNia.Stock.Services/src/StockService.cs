using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
    /// <summary>
    /// The stocks, read and written through the stock repository as the other stock entity services do.
    /// </summary>
    public class StockService : StockEntityService<Stock>, IStockService
    {
        public StockService(IStockRepository repository, ObjectCopier copier)
            : base(repository, copier)
        {
        }
    }
}
