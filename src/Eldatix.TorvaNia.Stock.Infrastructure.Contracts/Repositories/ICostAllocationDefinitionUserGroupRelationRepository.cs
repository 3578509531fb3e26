using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CostAllocationInstanceUserGroupRelationDbRepository.
    /// </summary>
    public interface ICostAllocationDefinitionUserGroupRelationRepository : IEntityRepository<CostAllocationInstanceUserGroupRelation>, IFindSupportRepository<CostAllocationInstanceUserGroupRelation>, ICustomerDeletable
    {
    }
}
