using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseSerializedItemInstanceDbRepository.
    /// </summary>
    public interface IDailyUseSerializedItemInstanceRepository : IEntityRepository<DailyUseSerializedItemInstance>, IFindSupportRepository<DailyUseSerializedItemInstance>, ICustomerDeletable
    {
    }
}
