/*
 * Stores item access entries via the plain EntityDbRepository base, with no change tracking and no
 * related key lookups.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using System.Data.Entity;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class ItemAclDbRepository : EntityDbRepository<ItemAcl>, IItemAclRepository
    {
        public ItemAclDbRepository(DbContext dbContext)
            : base(dbContext)
        {
        }
    }
}
