using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by PickListUserRelationDbRepository.
    /// </summary>
    public interface IPickListUserRelationRepository : IEntityRepository<PickListUserRelation>, IFindSupportRepository<PickListUserRelation>, ICustomerDeletable
    {
    }
}
