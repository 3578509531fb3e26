/*
 * Flat, sealed row that describes one item for list display and implements
 * IAPItemIdentificationView. It holds identity, type, status and classification values, vendor and
 * manufacturer codes, import data and several flags. Every member is a plain auto-property with no
 * logic, so whoever builds the row fills it and keeps its values consistent.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration
{
    public sealed class ItemListView : IAPItemIdentificationView
    {
        public string Id { get; set; }

        public string ItemName { get; set; }

        public string ItemExternalId { get; set; }

        public string ItemDescription { get; set; }

        public ItemType ItemType { get; set; }

        /// <summary>
        /// Nullable, so a missing package quantity stays distinct from zero.
        /// </summary>
        public int? PackageQuantity { get; set; }

        public bool IsQuoted { get; set; }

        public bool IsSerialized { get; set; }

        public ItemStatus Status { get; set; }

        public string CategoryId { get; set; }

        public ItemClassification Classification { get; set; }

        public string GtcClassification { get; set; }

        /// <summary>
        /// No initializer is given, so this is null unless the builder sets it.
        /// </summary>
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
		public bool IsAssembly { get; set; }

        public string VendorId { get; set; }

        public string VendorOrderCode { get; set; }

        public string VendorBarCode { get; set; }

        public string ManufacturerId { get; set; }

        public string ManufacturerOrderCode { get; set; }

        public string ServiceCalibrationCode { get; set; }

        public DateTimeOffset? ImportedOn { get; set; }

        public bool IsFromExternalSource { get; set; }
        
        public bool IsInDevice { get; set; }

        public bool HasLotNumbersTracking { get; set; }
    }
}
