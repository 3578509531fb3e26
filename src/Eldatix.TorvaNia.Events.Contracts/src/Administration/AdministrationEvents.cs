/*
 * Administration event payloads that hold data and no behaviour. ChangeEvent carries an optional
 * EventCategory and an entity string. PurchasedEvent carries one purchase order line and inherits
 * every item, stock and vendor field of DailyUseEvent through ServiceEvent.
 * StockOptimizationUpdateEvent holds new and previous order-point and maximum-quantity values for
 * one item in one stock.
 */
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using System;

namespace Eldatix.TorvaNia.Events.Contracts.Administration
{
    public class ChangeEvent : DeviceEvent
    {
        /// <summary>
        /// EventCategory has no member at 0, so the nullable form lets an unset category read as
        /// null rather than as an undefined enum value.
        /// </summary>
        public EventCategory? Category { get; set; }
        public string Entity { get; set; }
    }

    /// <summary>
    /// Repeating IItemCategoryProvider adds nothing, because ServiceEvent already gets it from
    /// DailyUseEvent. The purchase totals below share names and types with IPurchaseQuantityEvent,
    /// but this class does not declare that interface, so a type check for it does not match
    /// PurchasedEvent.
    /// </summary>
    public class PurchasedEvent : ServiceEvent, IItemCategoryProvider
    {
        public string PurchaseOrderId { get; set; }
        public string ItemOwnCategory { get; set; }
        public bool ItemIsSerialized { get; set; }
        public string CustomItemId { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal? PurchaseTotalPrice { get; set; }
        public decimal? PurchaseTotalGrossPrice { get; set; }
        public decimal? PurchasedQuantity { get; set; }
        public DateTimeOffset OrderCreatedDate { get; set; }
        public string AddedToOrderBy { get; set; }
        public string LineReference { get; set; }
        public string PurchaseCurrency { get; set; }
        public string PurchaseCurrencyPosition { get; set; }
        public string PurchaseUnitOfMeasure { get; set; }
    }

    public class StockOptimizationUpdateEvent : DeviceEvent
    {
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        /// <summary>
        /// Fully qualified because this file imports only System and the DailyUse namespace, not
        /// the namespace that declares TranslationUnit.
        /// </summary>
        public System.Collections.Generic.IEnumerable<global::Eldatix.TorvaNia.Domain.Model.TranslationUnit> ItemTranslations { get; set; }
        public int? ItemType { get; set; }
        public string ItemTypeText { get; set; }
        public string ItemOwnClassification { get; set; }
        public string CustomField1 { get; set; }
        public string CustomField1Name { get; set; }
        public string CustomField2 { get; set; }
        public string CustomField2Name { get; set; }
        public string CustomField3 { get; set; }
        public string CustomField3Name { get; set; }
        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string CategoryPath { get; set; }
        public string StockId { get; set; }
        public string StockName { get; set; }
        public int OrderPoint { get; set; }
        /// <summary>
        /// Each current value is paired with its Before value; both are non-nullable ints, so an
        /// unset pair reads 0 and 0, the same as a real zero setting.
        /// </summary>
        public int OrderPointBefore { get; set; }
        public int MaxQuantity { get; set; }
        public int MaxQuantityBefore { get; set; }
    }
}
