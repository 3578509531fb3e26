using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by StockDbRepository.
    /// </summary>
    public interface IStockRepository : IEntityRepository<Stock>, IFindSupportRepository<Stock>, ICustomerDeletable
    {
    }
}
