/*
 * Exposes item action list ACL records through the general EntityDbRepositoryBase rather than a
 * daily-use deletable base.
 */
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database.DailyUse
{
    public class ItemActionListAclRepository : EntityDbRepositoryBase<ItemActionListAcl>, IItemActionListAclRepository
    {
        public ItemActionListAclRepository(System.Data.Entity.DbContext dbContext) : base(dbContext) { }
    }
}
