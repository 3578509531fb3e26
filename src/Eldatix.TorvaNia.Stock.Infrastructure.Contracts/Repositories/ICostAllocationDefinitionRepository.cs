using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by CostAllocationDefinitionDbRepository.
    /// </summary>
    public interface ICostAllocationDefinitionRepository : IEntityRepository<CostAllocationDefinition>, IFindSupportRepository<CostAllocationDefinition>, ICustomerDeletable
    {
    }
}
