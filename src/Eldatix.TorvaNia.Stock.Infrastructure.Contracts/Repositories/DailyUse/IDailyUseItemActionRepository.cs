using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseItemActionDbRepository.
    /// </summary>
    public interface IDailyUseItemActionRepository : IEntityRepository<DailyUseItemAction>, IFindSupportRepository<DailyUseItemAction>, ICustomerDeletable
    {
    }
}
