/*
 * Repository for EntityPermission records, taking all its data access from EntityDbRepository over
 * the given DbContext.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Infrastructure
{
    public class EntityPermissionDbRepository : EntityDbRepository<EntityPermission>, IEntityPermissionRepository
    {
        public EntityPermissionDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
