/*
 * Gives data access groups a database repository by binding DataAccessGroup to the
 * ReadOnlyDbRepository base over the given DbContext.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.AccessControl.Infrastructure.Contracts;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.AccessControl.Infrastructure.Database
{
    public class DataAccessGroupDbRepository : ReadOnlyDbRepository<DataAccessGroup>, IDataAccessGroupRepository
    {
        public DataAccessGroupDbRepository(DbContext context) : base(context)
        {
        }
    }
}
