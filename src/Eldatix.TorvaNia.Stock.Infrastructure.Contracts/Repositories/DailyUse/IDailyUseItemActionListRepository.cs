using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseItemActionListDbRepository.
    /// </summary>
    public interface IDailyUseItemActionListRepository : IEntityRepository<DailyUseItemActionList>, IFindSupportRepository<DailyUseItemActionList>, ICustomerDeletable
    {
    }
}
