/*
 * Repository for AdminPortalPrivileges over the settings context. All data access comes from
 * EntityDbRepository; the constructor passes the context to it and keeps its own reference.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Data.Context;

namespace Eldatix.TorvaNia.Settings.Data.Repositories
{
    public class AdminPortalPrivilegesRepository : EntityDbRepository<AdminPortalPrivileges>, IAdminPortalPrivilegesRepository
    {
        private readonly System.Data.Entity.DbContext _context;
        public AdminPortalPrivilegesRepository(SettingsDbContext context): base(context)
        {
            _context = context;
        }
    }
}
