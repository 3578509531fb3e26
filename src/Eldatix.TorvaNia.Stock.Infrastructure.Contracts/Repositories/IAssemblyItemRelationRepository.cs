using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by AssemblyItemRelationDbRepository.
    /// </summary>
    public interface IAssemblyItemRelationRepository : IEntityRepository<AssemblyItemRelation>, IFindSupportRepository<AssemblyItemRelation>, ICustomerDeletable
    {
    }
}
