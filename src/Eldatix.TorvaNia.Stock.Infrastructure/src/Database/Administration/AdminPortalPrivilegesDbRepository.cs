/*
 * Entity Framework repository for AdminPortalPrivileges, taking all data access from
 * EntityDbRepository and adding no members of its own.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.Administration
{
    public class AdminPortalPrivilegesDbRepository : EntityDbRepository<AdminPortalPrivileges>, IAdminPortalPrivilegesRepository
    {
        public AdminPortalPrivilegesDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
