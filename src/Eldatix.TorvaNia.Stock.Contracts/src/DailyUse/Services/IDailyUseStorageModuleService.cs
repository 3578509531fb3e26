/*
 * Contract for storage modules of a storage device, adding a name lookup by module id and two view
 * queries to the daily-use entity service.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface IDailyUseStorageModuleService : IDailyUseEntityService<DailyUseStorageModule, StorageModuleView>
    {
        string GetStorageModuleName(string storageModuleId);
        
        IQueryable<StorageModuleView> GetEntitiesViews(string deviceId, string storageDeviceId);

        /// <summary>
        /// Has the same parameters as GetEntitiesViews, but returns the included variant of the
        /// views.
        /// </summary>
        IQueryable<StorageModuleView> GetEntitiesIncludedViews(string deviceId, string storageDeviceId);
    }
}
