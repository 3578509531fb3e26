using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    /// <summary>
    /// The daily-use copies of the codes attached to entities, merged with the local codes.
    /// </summary>
    public interface IDailyUseCodeEntityService : IDailyUseEntityService<DailyUseCodeEntity, CodeEntityView>
    {
    }
}
