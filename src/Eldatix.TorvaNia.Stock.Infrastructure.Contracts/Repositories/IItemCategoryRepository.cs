using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ItemCategoryDbRepository.
    /// </summary>
    public interface IItemCategoryRepository : IEntityRepository<ItemCategory>, IFindSupportRepository<ItemCategory>, ICustomerDeletable
    {
    }
}
