using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration
{
    /// <summary>
    /// Implemented by AdminPortalPrivilegesDbRepository.
    /// </summary>
    public interface IAdminPortalPrivilegesRepository : IEntityRepository<AdminPortalPrivileges>, IFindSupportRepository<AdminPortalPrivileges>, ICustomerDeletable
    {
    }
}
