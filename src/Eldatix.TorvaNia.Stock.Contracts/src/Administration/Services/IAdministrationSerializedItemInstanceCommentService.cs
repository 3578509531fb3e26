using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationSerializedItemInstanceCommentService : IEntityService<SerializedItemInstanceComment>,
        IDailyUseEntityHandlingService<DailyUseSerializedItemInstanceComment>
    {
    }
}
