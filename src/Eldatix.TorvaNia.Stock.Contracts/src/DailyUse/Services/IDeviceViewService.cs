/*
 * Contract for device information: device views, identity profiles, the active CASet of a device,
 * and a per-device flag for returning all picks.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDeviceViewService
    {
        IQueryable<DeviceInfoView> GetDevicesView();

        IQueryable<DeviceInfoView> GetIdentityProfiles();

        string GetActiveCASet(string deviceId);

        bool IsDeviceForReturnAllPicks(string deviceId);
    }
}
