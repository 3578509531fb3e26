/*
 * Exposes cost allocation set access entries through the plain EntityDbRepository base, without
 * change tracking and without any key resolution of its own.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class CostAllocationSetAclDbRepository : EntityDbRepository<CostAllocationSetAcl>, ICostAllocationSetAclRepository
  {
    public CostAllocationSetAclDbRepository(DbContext dbContext)
        : base(dbContext)
    {
    }
  }
}
