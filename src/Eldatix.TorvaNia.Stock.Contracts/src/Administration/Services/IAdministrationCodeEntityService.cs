using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationCodeEntityService : ICodeEntityService, IDailyUseEntityHandlingService<DailyUseCodeEntity>
    {
    }
}
