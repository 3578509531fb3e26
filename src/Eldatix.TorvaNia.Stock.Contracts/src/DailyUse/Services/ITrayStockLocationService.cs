/*
 * Covers tray stock locations: querying them per storage module as item assignment views, adding
 * or updating one, renaming many, clearing a module's locations, deleting all of them, and mapping
 * a view to a DailyUseStockLocation entity.
 */
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services
{
    public interface ITrayStockLocationService
    {
        IQueryable<ItemAssignmentTrayStockLocationView> GetForModule(string deviceId, string storageDeviceId, string storageModuleId);
        void AddOrUpdate(TrayStockLocationView entity, string deviceId);
        void UpdateTrayLocationNames(TrayStockLocationView[] trayLocations);
        void CleanTrayModuleLocations(TrayStockLocationView[] trayLocations, string deviceId);
        void DeleteAll(string deviceId, string storageModuleId);
        DailyUseStockLocation TransformToEntity(TrayStockLocationView view);
    }
}
