using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by PickListUserGroupRelationDbRepository.
    /// </summary>
    public interface IPickListUserGroupRelationRepository : IEntityRepository<PickListUserGroupRelation>, IFindSupportRepository<PickListUserGroupRelation>, ICustomerDeletable
    {
    }
}
