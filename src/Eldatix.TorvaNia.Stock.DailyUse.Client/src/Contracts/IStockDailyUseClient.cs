using System.Collections.Generic;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Client.Proxies;
using Eldatix.TorvaNia.VendingMachines.Client.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse.Client.Contracts
{
    public interface IStockDailyUseClient
    {
        Task CreateVendingEventAsync(VendingMachineEvent vendingEvent);

        Task ApplyConfigurationAsync(string storageDeviceId, string locationPath);

        Task<IDictionary<string, object>> GetStockLocationAsync(HardwareLocationInformation locationInformation, string locationId = null);

        Task<string> GetStorageDeviceNameAsync(string deviceId, string storageDeviceId);

        Task<StockLocationProxy> GetStockLocationByLantarioDataMatrixCodeAsync(string dataMatrixCode);

        Task<StorageModuleProxy> GetStorageModuleByLantarioDataMatrixCodeAsync(string dataMatrixCode);

        Task<IReadOnlyCollection<StockLocationProxy>> GetStockLocationsAsync(StorageModuleProxy storageModule);
    }
}
