using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by CostAllocationInstanceUserRelationDbRepository.
    /// </summary>
    public interface ICostAllocationDefinitionUserRelationRepository : IEntityRepository<CostAllocationInstanceUserRelation>, IFindSupportRepository<CostAllocationInstanceUserRelation>, ICustomerDeletable
    {
    }
}
