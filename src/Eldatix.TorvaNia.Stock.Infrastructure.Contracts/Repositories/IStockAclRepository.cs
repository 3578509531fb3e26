using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by StockAclDbRepository.
    /// </summary>
    public interface IStockAclRepository : IEntityRepository<StockAcl>, IFindSupportRepository<StockAcl>, ICustomerDeletable
    {
    }
}
