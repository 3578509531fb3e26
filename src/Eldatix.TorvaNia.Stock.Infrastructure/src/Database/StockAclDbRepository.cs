/*
 * Plain repository for stock access-control entries, built on the basic entity repository rather
 * than the change-tracking one.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
    public class StockAclDbRepository : EntityDbRepository<StockAcl>, IStockAclRepository
    {
        public StockAclDbRepository(DbContext dbContext) : base(dbContext)
        {
        }
    }
}
