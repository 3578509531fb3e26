using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ItemDbRepository.
    /// </summary>
    public interface IItemRepository : IEntityRepository<Item>, IFindSupportRepository<Item>, ICustomerDeletable
    {
    }
}
