using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by PickQuantityRestrictionDbRepository.
    /// </summary>
    public interface IPickQuantityRestrictionRepository : IEntityRepository<PickQuantityRestriction>, IFindSupportRepository<PickQuantityRestriction>, ICustomerDeletable
    {
    }
}
