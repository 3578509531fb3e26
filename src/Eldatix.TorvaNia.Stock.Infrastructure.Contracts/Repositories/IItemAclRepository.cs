using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ItemAclDbRepository.
    /// </summary>
    public interface IItemAclRepository : IEntityRepository<ItemAcl>, IFindSupportRepository<ItemAcl>, ICustomerDeletable
    {
    }
}
