/*
 * Describes a stock location together with the items assigned to it. It holds the location with
 * its storage device and module, its status and creation type, its geometry, and the AssignedItems
 * list with an ItemsAssigned count. Authorization is keyed on the storage device that holds the
 * location.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class ItemAssignmentStockLocationView : IAuthorizedViewEntity, IIdentifyableType
    {
        public string Id { get; set; }

        /// <summary>
        /// Builds its one AuthorizedViewInfo from StorageDeviceId with the StorageDevice type, not
        /// from Id or StockLocationId.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
            => new[] { new AuthorizedViewInfo(StorageDeviceId, typeof(StorageDevice)) };
        public string StockLocationId { get; set; }
        public string StockLocationName { get; set; }
        public string Name { get; set; }
        public string StorageDeviceId { get; set; }
        public string StorageDeviceName { get; set; }
        public string StorageModuleId { get; set; }
        public string StorageModuleName { get; set; }
        public bool IsOpenStorageDevice { get; set; }
        public bool IsCoilStorageDevice { get; set; }
        public long Capabilities { get; set; }
        public bool HandlingRecycle { get; set; }
        public StockLocationStatus Status { get; set; }
        public LocationCreationType? CreationType { get; set; }
        public Dimension Dimensions { get; set; }
        public StockLocationScale Scale { get; set; }
        public StockLocationOffset Offset { get; set; }
        public int? X { get; set; }
        public int? Y { get; set; }
        public int? Z { get; set; }
        /// <summary>
        /// ItemsAssigned is set independently of AssignedItems; nothing here keeps it equal to the
        /// collection's count.
        /// </summary>
        public int ItemsAssigned { get; set; }
        public ICollection<ItemAssignmentView> AssignedItems { get; set; }
        public int? Version { get; set; }
    }
}
