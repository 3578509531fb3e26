using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The cost-allocation instances (the values a cost-allocation level offers).
    /// </summary>
    public interface ICostAllocationInstanceService : IEntityService<CostAllocationInstance>
    {
    }
}
