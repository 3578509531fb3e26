using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by StockLocationDbRepository.
    /// </summary>
    public interface IStockLocationRepository : IEntityRepository<StockLocation>, IFindSupportRepository<StockLocation>, ICustomerDeletable
    {
    }
}
