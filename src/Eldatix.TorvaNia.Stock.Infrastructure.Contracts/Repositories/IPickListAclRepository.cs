using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by PickListAclDbRepository.
    /// </summary>
    public interface IPickListAclRepository : IEntityRepository<PickListAcl>, IFindSupportRepository<PickListAcl>, ICustomerDeletable
    {
    }
}
