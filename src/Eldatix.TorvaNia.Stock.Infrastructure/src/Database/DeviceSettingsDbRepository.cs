/*
 * Loads the owning device for device settings on every internal id update, then lets the plain
 * EntityDbRepository base continue.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class DeviceSettingsDbRepository : EntityDbRepository<DeviceSettings>, IDeviceSettingsRepository
  {
    private readonly IDeviceRepository _deviceRepository;

    public DeviceSettingsDbRepository(DbContext dbContext, IDeviceRepository deviceRepository)
        : base(dbContext)
    {
      _deviceRepository = deviceRepository;
    }

    protected override void UpdateInternalIds(DeviceSettings item)
    {
      // Unlike DeviceInformationDbRepository, any device already on the item is replaced by the
      // one fetched for DeviceId.
      item.Device = _deviceRepository.Get(item.DeviceId);
      base.UpdateInternalIds(item);
    }
  }
}
