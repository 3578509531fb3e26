using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The cost-allocation structures.
    /// </summary>
    public interface ICostAllocationStructureService : IEntityService<CostAllocationStructure>
    {
    }
}
