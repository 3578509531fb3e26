using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CostAllocationInstanceDbRepository.
    /// </summary>
    public interface ICostAllocationInstanceRepository : IEntityRepository<CostAllocationInstance>, IFindSupportRepository<CostAllocationInstance>, ICustomerDeletable
    {
    }
}
