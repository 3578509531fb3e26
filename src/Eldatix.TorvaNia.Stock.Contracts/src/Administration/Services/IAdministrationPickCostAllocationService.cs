/*
 * Combines entity, read-only and daily-use handling services for PickCostAllocation, and adds one
 * entry from a daily-use entity.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IAdministrationPickCostAllocationService : IEntityService<PickCostAllocation>, IReadOnlyService<PickCostAllocation>, IDailyUseEntityHandlingService<PickCostAllocation>
    {
        void AddFromDailyUseEntity(PickCostAllocation dailyUseEntity);
    }
}
