using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ItemImageDbRepository.
    /// </summary>
    public interface IItemImageRepository : IEntityRepository<ItemImage>, IFindSupportRepository<ItemImage>, ICustomerDeletable
    {
    }
}
