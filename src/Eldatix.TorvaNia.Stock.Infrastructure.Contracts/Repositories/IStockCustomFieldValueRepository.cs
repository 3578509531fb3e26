using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by StockCustomFieldValueDbRepository.
    /// </summary>
    public interface IStockCustomFieldValueRepository : IEntityRepository<StockCustomFieldValue>, IFindSupportRepository<StockCustomFieldValue>, ICustomerDeletable
    {
    }
}
