using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by ItemActionRepository.
    /// </summary>
    public interface IItemActionRepository : IEntityRepository<ItemAction>, IFindSupportRepository<ItemAction>, ICustomerDeletable
    {
    }
}
