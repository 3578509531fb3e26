using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories
{
    /// <summary>
    /// Implemented by ServiceListAclDbRepository.
    /// </summary>
    public interface IServiceListAclRepository : IEntityRepository<ServiceListAcl>, IFindSupportRepository<ServiceListAcl>, ICustomerDeletable
    {
    }
}
