/*
 * Gives admin portal privilege records a database repository by binding AdminPortalPrivileges to
 * the EntityDbRepository base over the given DbContext, adding nothing of its own.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class AdminPortalPrivilegesDbRepository : EntityDbRepository<AdminPortalPrivileges>, IAdminPortalPrivilegesRepository
    {
        public AdminPortalPrivilegesDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
