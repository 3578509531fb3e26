/*
 * Export row for stock optimization. It holds item identity and classification, the stock and
 * device, current quantities and order settings, and the proposed safety stock, maximum, order
 * point and classification. Unlike StockOptimizationOverview, it implements neither
 * IAuthorizedViewEntity nor GetAuthorizedViewInfo. It also declares its quantity fields itself
 * instead of deriving from OverviewQuantity.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class StockOptimizationExportOverview : IItemOverview, IAPItemIdentificationView
    {
        /// <summary>
        /// HasAdviceAvailable and HasOptimizationAvailable are plain flags; neither is computed
        /// from Advices or the proposed values.
        /// </summary>
        public bool HasAdviceAvailable { get; set; }

        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        public ItemStatus ItemStatus { get; set; }
        public string CategoryId { get; set; }
        public ItemClassification ItemClassification { get; set; }
        public string GtcClassification { get; set; }
        public string BarCode { get; set; }
        public string OrderCode { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public bool IsQuoted { get; set; }

        public string StockId { get; set; }
        public string StockName { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// Proposed values are nullable and sit beside the current ones (MaxQuantity and OrderPoint
        /// below), so an export can show both side by side or leave a proposal empty.
        /// </summary>
        public int? SafetyStockProposed { get; set; }
        public int? MaxQuantityProposed { get; set; }
        public int? OrderPointProposed { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }
        public int Level { get; set; }
        public bool HasOptimizationAvailable { get; set; }

        public ItemType ItemType { get; set; }
        public ItemClassification? ProposedClassification { get; set; }
        /// <summary>
        /// The consumption and pick figures are nullable here. StockOptimizationOverview declares
        /// NumberOfPicks, PurchasedQuantity, AverageDailyConsumption, ConsumedQuantity and
        /// OrderPoint as non-nullable. Copying from it into this class always fits, while copying
        /// back needs a default for null.
        /// </summary>
        public decimal? AverageDailyConsumption { get; set; }
        public decimal? ConsumedQuantity { get; set; }

        public decimal? CostOfPicks { get; set; }
        public Currency Currency { get; set; }
        public ICollection<Advice> Advices { get; set; }
        public int? MinQuantity { get; set; }
        public int? ForServiceQuantity { get; set; }
        public int? ItemCriticalLevel { get; set; }
        public int? TotalQuantity { get; set; }
        public bool? IsConsignment { get; set; }
        public int? MissingToMax { get; set; }
        public ItemQuantityState? ItemQuantityState { get; set; }
        public int ItemQuantityValue { get; set; }
        public int? NewQuantity { get; set; }
        public int? UsedQuantity { get; set; }
        public int? RefurbishedQuantity { get; set; }
        public int? PickedQuantity { get; set; }
        public int? PackageQuantity { get; set; }
        public int? OrderPoint { get; set; }
        public int? MaxQuantity { get; set; }
        public int? NumberOfPicks { get; set; }
        public int? PurchasedQuantity { get; set; }
    }
}
