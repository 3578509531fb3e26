using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CostAllocationInstanceItemRelationDbRepository.
    /// </summary>
    public interface ICostAllocationDefinitionItemRelationRepository : IEntityRepository<CostAllocationInstanceItemRelation>, IFindSupportRepository<CostAllocationInstanceItemRelation>, ICustomerDeletable
    {
    }
}
