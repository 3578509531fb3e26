using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by PickListItemRelationDbRepository.
    /// </summary>
    public interface IPickListItemRelationRepository : IEntityRepository<PickListItemRelation>, IFindSupportRepository<PickListItemRelation>, ICustomerDeletable
    {
    }
}
