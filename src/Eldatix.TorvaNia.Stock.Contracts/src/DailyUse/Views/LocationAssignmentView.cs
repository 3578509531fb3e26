/*
 * Describes one item's assignment to a stock location. It holds the item's identification and
 * catalog data, the location with its storage module and device, status, device flags, lot
 * tracking and the assignment rule. It also has the physical quantity and an optional physical
 * maximum, and its geometry comes as two Dimension values. Authorization uses the view's Id as an
 * Item id.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
    public class LocationAssignmentView : IItemIdentificationView, IAuthorizedViewEntity
    {
        public string Id { get; set; }

        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
            => new[] { new AuthorizedViewInfo(Id, typeof(Item)) };

        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string Description { get; set; }
        public ItemType ItemType { get; set; }
        public int? PackageQuantity { get; set; }
        public string OwnCategory { get; set; }
        public string Vendor { get; set; }
        public string Manufacturer { get; set; }
        public string OrderCode { get; set; }
        public string ServiceCode { get; set; }
        public string BarCode { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public string StockLocationId { get; set; }
        public string StockLocationName { get; set; }
        public string StorageModuleId { get; set; }

        public string StorageModuleName { get; set; }

        /// <summary>
        /// StorageDevice is a plain string kept beside StorageDeviceId.
        /// </summary>
        public string StorageDevice { get; set; }
        public string StorageDeviceId { get; set; }
        public StockLocationStatus Status { get; set; }
        public bool IsOpenStorageDevice { get; set; }
        public bool IsCoilStorageDevice { get; set; }
        public bool HasLotNumbersTracking { get; set; }

        /// <summary>
        /// Capabilities is a long, as it is in LocationView and ItemAssignmentStockLocationView.
        /// </summary>
        public long Capabilities { get; set; }

        public LocationAssignmentRule StockLocationRule { get; set; }

        public string LotNumber { get; set; }

        /// <summary>
        /// Determines the maximum physical quantity, allowed in this location.
        /// </summary>
        public int? PhysicalMaxQuantity { get; set; }

        /// <summary>
        /// PhysicalQuantity is a plain int that reads 0 when unset, whereas PhysicalMaxQuantity
        /// stays null when no limit is given.
        /// </summary>
        public int PhysicalQuantity { get; set; }
        public string ItemId { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }

        public Dimension LocationPosition { get; set; }

        public Dimension LocationDimension { get; set; }
    }
}
