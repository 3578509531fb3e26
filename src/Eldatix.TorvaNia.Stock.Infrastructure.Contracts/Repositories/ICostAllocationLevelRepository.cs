using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CostAllocationLevelDbRepository.
    /// </summary>
    public interface ICostAllocationLevelRepository : IEntityRepository<CostAllocationLevel>, IFindSupportRepository<CostAllocationLevel>, ICustomerDeletable
    {
    }
}
