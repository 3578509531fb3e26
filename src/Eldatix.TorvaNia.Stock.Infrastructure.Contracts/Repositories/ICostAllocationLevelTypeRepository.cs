using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CostAllocationLevelTypeDbRepository.
    /// </summary>
    public interface ICostAllocationLevelTypeRepository : IEntityRepository<CostAllocationLevelType>, IFindSupportRepository<CostAllocationLevelType>, ICustomerDeletable
    {
    }
}
