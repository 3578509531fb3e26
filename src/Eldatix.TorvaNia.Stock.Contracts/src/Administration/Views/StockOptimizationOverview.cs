/*
 * Per-item row of stock optimization results for a stock and device. It combines item identity
 * with the current order point, the proposed safety stock, maximum, order point and
 * classification, consumption figures, pick cost in a currency, and advice entries. It derives
 * from OverviewQuantity and adds IAuthorizedViewEntity, so unlike the export row it names its item
 * through GetAuthorizedViewInfo.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;
using Type = Eldatix.TorvaNia.Stock.Item;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class StockOptimizationOverview : OverviewQuantity, IItemOverview, IAuthorizedViewEntity, IAPItemIdentificationView
    {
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
        public string DeviceName { get; set; }
        public ICollection<CustomFieldValueView> CustomFieldValues { get; set; }
        public bool IsQuoted { get; set; }

        public string StockId { get; set; }
        public string StockName { get; set; }
        public string DeviceId { get; set; }
        /// <summary>
        /// Non-nullable, so a missing order point reads as 0 and cannot be told apart from a real
        /// 0; the proposed values beside it stay nullable.
        /// </summary>
        public int OrderPoint { get; set; }
        public int? SafetyStockProposed { get; set; }
        public int? MaxQuantityProposed { get; set; }
        public int? OrderPointProposed { get; set; }
        public string VendorId { get; set; }
        public string ManufacturerId { get; set; }
        public int Level { get; set; }
        public bool HasOptimizationAvailable { get; set; }
        public ItemType ItemType { get; set; }
        public ItemClassification? ProposedClassification { get; set; }
        public int NumberOfPicks { get; set; }
        public int PurchasedQuantity { get; set; }
        /// <summary>
        /// Decimal, so a daily average such as 1.5 units is kept exactly; ConsumedQuantity is
        /// decimal too, unlike the integer pick and purchase counts.
        /// </summary>
        public decimal AverageDailyConsumption { get; set; }
        public decimal ConsumedQuantity { get; set; }

        public decimal? CostOfPicks { get; set; }
        public Currency Currency { get; set; }
        public ICollection<Advice> Advices { get; set; }
        public int? PackageQuantity { get; set; }
        public int? MinQuantity { get; set; }
        public int? ForServiceQuantity { get; set; }
        public int? ItemCriticalLevel { get; set; }
        public int? TotalQuantity { get; set; }
        public bool? IsConsignment { get; set; }
        public int? MissingToMax { get; set; }
        /// <summary>
        /// ItemQuantityState is optional while ItemQuantityValue is a plain int, so the value stays
        /// 0 unless set, even when no state is set.
        /// </summary>
        public ItemQuantityState? ItemQuantityState { get; set; }
        public int ItemQuantityValue { get; set; }


        /// <summary>
        /// One entry, keyed by ItemId with the Item type from the Type alias.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new AuthorizedViewInfo[]
            {
                new AuthorizedViewInfo(this.ItemId, typeof(Type))
            };
        }
    }
}
