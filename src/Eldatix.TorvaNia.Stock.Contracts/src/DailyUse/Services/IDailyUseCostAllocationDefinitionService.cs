/*
 * Combines the cost-allocation definition, entity and read-only service contracts for daily use,
 * and adds a queryable projection of definitions as views.
 */
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseCostAllocationDefinitionService : ICostAllocationDefinitionService, IEntityService<CostAllocationDefinition>, IReadOnlyService<CostAllocationDefinition>
    {
        IQueryable<CostAllocationDefinitionView> GetViews();
    }
}
