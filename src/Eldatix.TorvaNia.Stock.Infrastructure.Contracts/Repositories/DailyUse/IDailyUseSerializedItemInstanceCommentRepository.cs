using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse
{
    /// <summary>
    /// Implemented by DailyUseSerializedItemInstanceCommentDbRepository.
    /// </summary>
    public interface IDailyUseSerializedItemInstanceCommentRepository : IEntityRepository<DailyUseSerializedItemInstanceComment>, IFindSupportRepository<DailyUseSerializedItemInstanceComment>, ICustomerDeletable
    {
    }
}
