using Eldatix.TorvaNia.Domain.Services;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
    /// <summary>
    /// The cost-allocation sets.
    /// </summary>
    public interface ICostAllocationSetService : IEntityService<CostAllocationSet>, IManyEntitiesService<CostAllocationSet>
    {
    }
}
