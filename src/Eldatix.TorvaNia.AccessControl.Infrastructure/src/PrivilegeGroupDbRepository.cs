/*
 * Gives privilege groups a database repository by binding PrivilegeGroup to the
 * ReadOnlyDbRepository base over the supplied DbContext.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class PrivilegeGroupDbRepository : ReadOnlyDbRepository<PrivilegeGroup>, IPrivilegeGroupRepository
    {
        public PrivilegeGroupDbRepository(DbContext context) : base(context)
        {
        }
    }
}
