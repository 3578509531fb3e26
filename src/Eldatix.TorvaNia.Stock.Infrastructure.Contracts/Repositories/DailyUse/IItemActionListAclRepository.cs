using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by ItemActionListAclRepository.
    /// </summary>
    public interface IItemActionListAclRepository : IEntityRepository<ItemActionListAcl>, ICustomerDeletable
    {
    }
}
