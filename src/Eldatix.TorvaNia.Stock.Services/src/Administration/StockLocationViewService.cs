/*
 * Builds a deferred query that flattens each stock location into one list-view row, together with
 * its storage device, optional module, device and stock; nothing runs until the caller enumerates
 * it.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public class StockLocationViewService : IStockLocationViewService
    {
        private readonly IStockLocationRepository _repository;

        public StockLocationViewService(IStockLocationRepository repository)
        {
            _repository = repository;
        }

        public IQueryable<StockLocationListView> GetListView()
        {
            // The device status is read once per row and reused for the lock check.
            return from location in _repository.Get()
                let status = location.StorageDevice.Device.DeviceInformation.Status 
                select new StockLocationListView()
                {
                    Id = location.Id,
                    DisplayName = location.StorageDevice.Name + (location.StorageModule != null ? "-" + location.StorageModule.Name : "") + "-" + location.Name,
                    StorageDeviceId = location.StorageDevice.Id,
                    StorageDevice = location.StorageDevice.Name,
                    DeviceId = location.StorageDevice.Device.Id,
                    Device = location.StorageDevice.Device.Name,
                    IsDeviceLocked = status == DeviceStatus.Inactive || status == DeviceStatus.Commissioning,
                    IsStorageDeviceEditable = location.StorageDevice.Status == StorageDeviceStatus.Inactive,
                    StockId = location.StorageDevice.Device.Stock.Id,
                    Stock = location.StorageDevice.Device.Stock.Name,
                    IsModuleControlled = location.StorageModule != null ? location.StorageModule.IsControlled : false,
                    HandlingRecycle = location.HandlingRecycle,
                    Status = location.Status,
                    ItemsAssigned = location.ItemQuantitySettings.Count,
                    PhysicalItemQuantity = location.ItemQuantitySettings.Sum(assignment => (int?)assignment.Quantity) ?? 0,
                    Capabilities = location.StorageDevice.Capabilities,
                    StorageModuleId = location.StorageModuleId
                };
        }
    }
}
