using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseCodeEntityDbRepository.
    /// </summary>
    public interface IDailyUseCodeEntityRepository : IEntityRepository<DailyUseCodeEntity>, IFindSupportRepository<DailyUseCodeEntity>, ICustomerDeletable
    {
        bool Undelete(string id);
    }
}
