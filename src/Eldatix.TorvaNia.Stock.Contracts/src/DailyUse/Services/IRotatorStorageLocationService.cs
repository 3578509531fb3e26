/*
 * Contract for rotator storage locations on a device: listing by storage module, and add, update
 * and delete. Every member takes a deviceId.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IRotatorStorageLocationService
    {
        IEnumerable<RotatorStorageLocationView> GetList(string storageModuleId, string deviceId);

        RotatorStorageLocationView Add(RotatorStorageLocationView entity, string deviceId);

        RotatorStorageLocationView Update(RotatorStorageLocationView entity, string deviceId);

        /// <summary>
        /// Reports its outcome as a bool instead of returning a view.
        /// </summary>
        bool Delete(string id, string deviceId);
    }
}
