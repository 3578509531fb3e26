/*
 * Declares a single query that exposes devices as composable IQueryable DeviceView rows.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Services
{
    public interface IDeviceViewService
    {
        IQueryable<DeviceView> GetDevicesView();
    }
}
