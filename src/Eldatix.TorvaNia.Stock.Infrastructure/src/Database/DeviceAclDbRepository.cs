/*
 * Stores device access entries through the plain EntityDbRepository base, with no change tracking
 * and no key resolution.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class DeviceAclDbRepository : EntityDbRepository<DeviceAcl>, IDeviceAclRepository
  {
    public DeviceAclDbRepository(DbContext dbContext)
        : base(dbContext)
    {
    }
  }
}
