/*
 * Behaves exactly like CostAllocationSetService while being a distinct DailyUse type. The
 * constructor forwards all four dependencies to the base unchanged and adds no state or overrides.
 */
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class DailyUseCostAllocationSetService : CostAllocationSetService
    {
        public DailyUseCostAllocationSetService(ICostAllocationSetRepository repository, ICostAllocationLevelService costAllocationLevelService, ICostAllocationStructureService costAllocationStructureService, ObjectCopier copier)
            : base(repository, costAllocationLevelService, costAllocationStructureService, copier)
        {
        }
    }
}
