/*
 * Turns the stock locations returned for a device into flat hardware views that combine each
 * location with fields of its storage device and optional storage module. Get returns an
 * IQueryable, so the projection composes with any later filter; GetStockLocationView uses that to
 * pick one location by id.
 */
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class StockLocationViewService : IStockLocationViewService
    {
        private readonly IDailyUseStockLocationService _dailyUseStockLocationService;
        public StockLocationViewService(IDailyUseStockLocationService service)
        {
            _dailyUseStockLocationService = service;
        }
        public IQueryable<HardwareStockLocationView> Get(string deviceId)
        {
            // The projection runs inside Select on an IQueryable, so the conditional expressions
            // are how null navigations and missing values are handled here.
            return _dailyUseStockLocationService.GetEntitiesIncludedViews(deviceId)
                .Select(location => new HardwareStockLocationView
                {
                    Id = location.Id,
                    Name = location.Name,
                    StorageDeviceId = location.StorageDevice.Id,
                    Manufacturer = location.StorageDevice.Manufacturer,
                    DeviceId = location.StorageDevice.DeviceId,
                    Dimension = location.Dimension,
                    Offset = location.Offset,
                    Scale = location.Scale,
                    X = location.X,
                    Y = location.Y,
                    Z = location.Z,
                    TrayDepth = location.StorageDevice.TrayDimensions == null || location.StorageDevice.TrayDimensions.To == null ? null : location.StorageDevice.TrayDimensions.To,
                    TrayWidth = location.StorageDevice.TrayDimensions == null || location.StorageDevice.TrayDimensions.From == null ? null : location.StorageDevice.TrayDimensions.From,
                    BoxNumber = location.StorageDevice.BoxNumber,
                    Address = location.StorageModule != null ? location.StorageModule.Address : null,
                    OpeningAddress = location.StorageDevice.OpeningAddress,
                    SerialNumber = location.StorageDevice.SerialNumber,
                    IsAddressControlled = location.StorageModule != null ?location.StorageModule.IsControlled : false,
                    CommunicationPort = location.StorageDevice.CommunicationPort.HasValue ? location.StorageDevice.CommunicationPort.Value : 0,
                    StorageDeviceType = (int)location.StorageDevice.DeviceType
                });
        }

        public HardwareStockLocationView GetStockLocationView(string deviceId, string locationId)
        {
            // SingleOrDefault returns null when no location has this id and throws
            // InvalidOperationException when more than one does.
            return Get(deviceId).SingleOrDefault(x => x.Id == locationId);
        }
    }
}
