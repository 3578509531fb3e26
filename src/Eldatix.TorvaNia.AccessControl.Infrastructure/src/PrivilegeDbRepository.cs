/*
 * Gives privileges a database repository by binding Privilege to the ReadOnlyDbRepository base
 * over the DbContext.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class PrivilegeDbRepository : ReadOnlyDbRepository<Privilege>, IPrivilegeRepository
    {
        public PrivilegeDbRepository(DbContext context) : base(context)
        {
        }
    }
}
