using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by ItemActionListRepository.
    /// </summary>
    public interface IItemActionListRepository : IEntityRepository<ItemActionList>, IFindSupportRepository<ItemActionList>, ICustomerDeletable
    {
    }
}
