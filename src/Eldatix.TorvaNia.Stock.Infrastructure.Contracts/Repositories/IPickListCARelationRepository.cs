using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by PickListCARelationDbRepository.
    /// </summary>
    public interface IPickListCARelationRepository : IEntityRepository<PickListCARelation>, IFindSupportRepository<PickListCARelation>, ICustomerDeletable
    {
    }
}
