/*
 * Gives access permission records a database repository by binding AccessPermissions to the shared
 * EntityDbRepository base over the given DbContext, with no added behaviour.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class AccessPermissionDbRepository : EntityDbRepository<AccessPermissions>, IAccessPermissionsRepository
    {
        public AccessPermissionDbRepository(DbContext context) : base(context)
        {
        }
    }
}
