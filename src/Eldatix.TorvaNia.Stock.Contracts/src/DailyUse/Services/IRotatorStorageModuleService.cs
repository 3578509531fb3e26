/*
 * Contract for reading rotator storage modules on a device, either as a list for a storage device
 * or as one module by id.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IRotatorStorageModuleService
    {
        IEnumerable<RotatorStorageModuleView> GetList(string storageDeviceId, string deviceId);

        RotatorStorageModuleView Get(string storageModuleId, string deviceId);
    }
}
