/*
 * Copies an attached device's internal key onto an inventory, then calls the plain base key
 * update.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class InventoryDbRepository : EntityDbRepository<Inventory>, IInventoryRepository
  {
    public InventoryDbRepository(DbContext dbContext)
        : base(dbContext)
    {
    }

    protected override void UpdateInternalIds(Inventory item)
    {
      // With no Device attached, the existing InternalDeviceId is kept and no query is made.
      item.InternalDeviceId = item.Device?.InternalId ?? item.InternalDeviceId;
      base.UpdateInternalIds(item);
    }
  }
}
