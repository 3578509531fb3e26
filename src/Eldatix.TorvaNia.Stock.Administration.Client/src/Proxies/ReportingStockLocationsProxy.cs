/*
 * Carries one reporting row per stock location, with device and storage details, inventory
 * quantities and times, item data, unit ratios, prices and custom fields. A second group of
 * properties, inside the ServiceItem region, adds vendor, service and lead-time columns to the
 * same row. Nearly every numeric, boolean and date property is nullable, so a report can leave any
 * of them empty.
 */
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Administration.Client.Proxies
{
    public class ReportingStockLocationsProxy
    {
        public string Id
        {
            get;
            set;
        }

        public string StockId
        {
            get;
            set;
        }

        public string StockName
        {
            get;
            set;
        }

        public string LocationName
        {
            get;
            set;
        }

        public string DeviceId
        {
            get;
            set;
        }

        public string DeviceName
        {
            get;
            set;
        }

        public string StorageModuleId
        {
            get;
            set;
        }

        public string StorageModule
        {
            get;
            set;
        }

        /// <summary>
        /// IsCloud and HasItemsAssigned are nullable, so each has a third, unset state besides true
        /// and false.
        /// </summary>
        public bool? IsCloud
        {
            get;
            set;
        }

        public bool? HasItemsAssigned
        {
            get;
            set;
        }

        /// <summary>
        /// PhysicalMaxQuantity and PhysicalQuantity are independent nullable values; nothing here
        /// checks one against the other.
        /// </summary>
        public int? PhysicalMaxQuantity
        {
            get;
            set;
        }

        public int? PhysicalQuantity
        {
            get;
            set;
        }

        /// <summary>
        /// LastInventory and LastInventoryLocal are two separate DateTimeOffset? values. Neither is
        /// computed from the other in this class.
        /// </summary>
        public DateTimeOffset? LastInventory
        {
            get;
            set;
        }

        public DateTimeOffset? LastInventoryLocal
        {
            get;
            set;
        }

        public string ItemId
        {
            get;
            set;
        }

        public string ItemExternalId
        {
            get;
            set;
        }

        public string ItemName
        {
            get;
            set;
        }

        public string ItemDescription
        {
            get;
            set;
        }

        public string ItemLocationRule
        {
            get;
            set;
        }

        /// <summary>
        /// PurchaseUnitRatio and DispenseUnitRatio are paired with the PurchaseUnit and
        /// DispenseUnit strings below. All four are set independently.
        /// </summary>
        public int? PurchaseUnitRatio
        {
            get;
            set;
        }

        public int? DispenseUnitRatio
        {
            get;
            set;
        }

        public string PurchaseUnit
        {
            get;
            set;
        }

        public string DispenseUnit
        {
            get;
            set;
        }

        public int? PurchasePackageQuantity
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the ordering rows, PricePerPiece is nullable here, and so is GrossPricePerPiece.
        /// </summary>
        public decimal? PricePerPiece
        {
            get;
            set;
        }

        public decimal? GrossPricePerPiece
        {
            get;
            set;
        }

        public string StorageDeviceId
        {
            get;
            set;
        }

        public string StorageDeviceName
        {
            get;
            set;
        }

        public string StorageDeviceType
        {
            get;
            set;
        }

        /// <summary>
        /// CustomField1 to CustomField3 are plain strings. Any further fields go into ExtraFields.
        /// </summary>
        public string CustomField1
        {
            get;
            set;
        }

        public string CustomField2
        {
            get;
            set;
        }

        public string CustomField3
        {
            get;
            set;
        }

        /// <summary>
        /// Has the same IDictionary&lt;string, object&gt; shape the DictionaryExtensions readers
        /// accept, so AsString, AsInt and the rest can read entries from it directly.
        /// </summary>
        public IDictionary<string, object> ExtraFields
        {
            get;
            set;
        }

        #region ServiceItem

        public string VendorId
        {
            get;
            set;
        }

        public string ManufacturerId
        {
            get;
            set;
        }

        public string ManufacturerItemId
        {
            get;
            set;
        }

        public string ServiceCode
        {
            get;
            set;
        }

        public string ServiceType
        {
            get;
            set;
        }

        public string ServiceVendorId
        {
            get;
            set;
        }

        public int? MinQuantityForService
        {
            get;
            set;
        }

        public decimal? ServicePrice
        {
            get;
            set;
        }

        public string OrderCode
        {
            get;
            set;
        }

        public string LotNumber
        {
            get;
            set;
        }

        /// <summary>
        /// LeadTime and ServiceLeadTime are bare int? values, unlike VendorItemProxy, which uses
        /// TimePeriodProxy with units.
        /// </summary>
        public int? LeadTime
        {
            get;
            set;
        }

        public int? ServiceLeadTime
        {
            get;
            set;
        }

        #endregion
    }
}
