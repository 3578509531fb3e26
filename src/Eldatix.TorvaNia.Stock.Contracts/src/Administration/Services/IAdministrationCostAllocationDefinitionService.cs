using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    /// <summary>
    /// The cost-allocation definitions, written in batches.
    /// </summary>
    public interface IAdministrationCostAllocationDefinitionService : ICostAllocationDefinitionService, IManyEntitiesService<CostAllocationDefinition>
    {
    }
}
