using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CostAllocationStructureDbRepository.
    /// </summary>
    public interface ICostAllocationStructureRepository : IEntityRepository<CostAllocationStructure>, IFindSupportRepository<CostAllocationStructure>, ICustomerDeletable
    {
    }
}
