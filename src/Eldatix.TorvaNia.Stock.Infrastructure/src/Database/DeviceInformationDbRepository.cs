/*
 * Attaches the owning device to device information before the change-tracking base updates
 * internal ids, loading it through the injected device repository only when the item carries none.
 */
using System.Data.Entity;
using Eldatix.TorvaNia.Infrastructure.Tracking;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Database
{
  public class DeviceInformationDbRepository
      : ChangeTrackingEntityDbRepository<DeviceInformation>, IDeviceInformationRepository
  {
    private readonly IDeviceRepository _deviceRepository;

    public DeviceInformationDbRepository(DbContext dbContext, IDeviceRepository deviceRepository)
        : base(dbContext)
    {
      _deviceRepository = deviceRepository;
    }

    protected override void UpdateInternalIds(DeviceInformation item)
    {
      // Use the device already set on the item, or if not there fetch it from db
      if (item.Device == null)
      {
        // A device that is already attached is kept, so the caller's instance stays on the item.
        item.Device = _deviceRepository.Get(item.DeviceId);
      }
      base.UpdateInternalIds(item);
    }
  }
}
