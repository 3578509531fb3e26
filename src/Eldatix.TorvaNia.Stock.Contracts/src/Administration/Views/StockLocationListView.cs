/*
 * Row of a stock location list. It gives the display name, owning stock, device, storage device
 * and module, capabilities, status and item counts, plus flags for device lock and storage device
 * editability.
 */
using Eldatix.TorvaNia.Domain.Model;
using Type = Eldatix.TorvaNia.Stock.StockLocation;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    using System.Collections.Generic;

    using Eldatix.TorvaNia.Stock.Lookups;

    public class StockLocationListView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        /// <summary>
        /// Unlike the item views, this returns two entries: DeviceId with the Device type and
        /// StorageDeviceId with the StorageDevice type. Both entries are added even when an id is
        /// null. The string properties named Device and StorageDevice do not affect typeof, which
        /// looks up types only.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[]
                       {
                           new AuthorizedViewInfo(this.DeviceId, typeof(Device)),
                           new AuthorizedViewInfo(this.StorageDeviceId, typeof(StorageDevice)),
            };
        }

        public string DisplayName { get; set; }

        public string StockId { get; set; }

        public string Stock { get; set; }

        public string DeviceId { get; set; }

        public string Device { get; set; }

        public string StorageDeviceId { get; set; }

        public string StorageDevice { get; set; }

        public bool IsModuleControlled { get; set; }

        public string StorageModuleId { get; set; }

        public StorageDeviceCapability Capabilities { get; set; }

        public bool HandlingRecycle { get; set; }

        public StockLocationStatus Status { get; set; }

        public int ItemsAssigned { get; set; }

        public int PhysicalItemQuantity { get; set; }
        public bool IsDeviceLocked { get; set; }
        public bool IsStorageDeviceEditable { get; set; }
    }
}
