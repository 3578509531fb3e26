using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseStorageModuleDbRepository.
    /// </summary>
    public interface IDailyUseStorageModuleRepository : IEntityRepository<DailyUseStorageModule>, IFindSupportRepository<DailyUseStorageModule>, ICustomerDeletable
    {
    }
}
