using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CostAllocationSetAclDbRepository.
    /// </summary>
    public interface ICostAllocationSetAclRepository : IEntityRepository<CostAllocationSetAcl>, IFindSupportRepository<CostAllocationSetAcl>, ICustomerDeletable
    {
    }
}
