/*
 * Builds a list of device views by joining device rows with stock names and storage-device data in
 * memory. Stocks are loaded into a dictionary keyed by id and storage devices into a lookup keyed
 * by device id. Device fields are then projected, materialized with ToArray, mapped to DeviceView
 * and wrapped with AsQueryable.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using System.Linq;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
    using Eldatix.TorvaNia.Stock.Lookups;
    using Eldatix.TorvaNia.Stock.Services.Extensions;

    public class DeviceViewService : IDeviceViewService
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IStockRepository _stockRepository;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        public DeviceViewService(IDeviceRepository deviceRepository, IStockRepository stockRepository, IStorageDeviceRepository storageDeviceRepository)
        {
            _deviceRepository = deviceRepository;
            _stockRepository = stockRepository;
            _storageDeviceRepository = storageDeviceRepository;
        }

        /// <summary>
        /// Every stock and storage device row is read on each call. ToDictionary throws on a
        /// duplicate stock id, and a device whose StockId is absent from the dictionary makes the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public IQueryable<DeviceView> GetDevicesView()
        {
            var stocksById = _stockRepository.Get().Select(x => new {x.Id,x.Name}).ToDictionary(x=>x.Id,x=>x.Name);
            var storageDevicesByDeviceId = _storageDeviceRepository.Get().Select(x => new {x.DeviceId,x.DeviceType,x.Status}).ToLookup(x=>x.DeviceId);
            // The casts to nullable let missing device information fall back to
            // DeviceStatus.Unknown and false after materialization. A lookup key with no rows
            // yields an empty sequence, so the storage-device flags become false.
            // LastSynchronizedOn takes the latest non-null timestamp: 10:00, null and 12:00 give
            // 12:00, and all nulls give null through DefaultIfEmpty.
            return _deviceRepository.Get()
                    .Select(x => new
                    {
                        x.Id,
                        x.Name,
                        x.StockId,
                        x.DeviceInformation.LastSynchronizedOn,
                        x.DeviceInformation.ApChangesLastSynchronizedOn,
                        x.DeviceInformation.SfiChangesLastSynchronizedOn,
                        IsSynchronizationDelayed = (bool?)x.DeviceInformation.IsSynchronizationDelayed,
                        x.IsCloud,
                        Status = (DeviceStatus?)x.DeviceInformation.Status
                    }).ToArray()
                    .Select(x => new DeviceView
                    {
                        Id = x.Id,
                        Name = x.Name,
                        StockId = x.StockId,
                        StockName = stocksById[x.StockId],
                        IsOpenStorageDevice = storageDevicesByDeviceId[x.Id]?.Any(sd=>sd.DeviceType == DeviceType.OpenStorageDevice) ?? false,
                        IsStorageDeviceDefined = storageDevicesByDeviceId[x.Id]?.Any() ?? false,
                        LastSynchronizedOn = new [] { x.LastSynchronizedOn, x.ApChangesLastSynchronizedOn, x.SfiChangesLastSynchronizedOn }.Where(i => i.HasValue).DefaultIfEmpty().Max(),
                        Status = x.Status ?? DeviceStatus.Unknown,
                        IsSynchronizationDelayed = x.IsSynchronizationDelayed ?? false,
                        IsLocked = x.Status.IsOfLockedDevice(),
                        IsCloud = x.IsCloud,
                        HasEditableStorageDevice = storageDevicesByDeviceId[x.Id]?.Any(sd=>sd.Status == StorageDeviceStatus.Active) ?? false
                    }).AsQueryable();
        }
    }
}
