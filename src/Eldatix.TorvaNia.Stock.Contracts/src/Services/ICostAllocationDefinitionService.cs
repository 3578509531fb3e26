using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The cost-allocation definitions.
    /// </summary>
    public interface ICostAllocationDefinitionService : IEntityService<CostAllocationDefinition>
    {
    }
}
