/*
 * Daily-use event payloads, each a property bag with no behaviour, arranged as an inheritance tree
 * so that shared item data is declared once. DailyUseEvent holds the item, category, stock,
 * vendor, manufacturer, quantity and price fields, ServiceEvent adds service-vendor data, and
 * PurchaseQuantityServiceEvent adds purchase totals and a purchase quantity. Concrete events add
 * only their own fields: ScrapEvent, for example, inherits from ReturnEvent, RestockEvent,
 * PurchaseQuantityServiceEvent, ServiceEvent and DailyUseEvent in turn. PriceUpdateEvent and
 * VendingMachineEvent sit outside this chain and declare their own fields, and PickedAssemblyItem
 * is the element type of AssemblyCreatedEvent.PickedItems.
 */
using Eldatix.TorvaNia.Domain.Model;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Events.Contracts.DailyUse
{
    /// <summary>
    /// Extends ServiceEvent directly, so it has no purchase totals. PickedItems has no initializer
    /// and stays null until a caller assigns it; each element is a PickedAssemblyItem with its own
    /// item id, quantity and unit of measure.
    /// </summary>
    public class AssemblyCreatedEvent : ServiceEvent
    {
        public ICollection<PickedAssemblyItem> PickedItems { get; set; }
        public string PickListId { get; set; }
        public string PickListName { get; set; }
        public string PickListExternalId { get; set; }
    }

    /// <summary>
    /// Declaring IPurchaseQuantityEvent again adds no members, because PurchaseQuantityServiceEvent
    /// already implements it. TotalPrice here is nullable, unlike GoodsReceivedEvent.TotalPrice.
    /// </summary>
    public class CancelOrderQuantityEvent : PurchaseQuantityServiceEvent, IPurchaseQuantityEvent
    {
        public decimal? TotalPrice { get; set; }
        public string LineReference { get; set; }
    }

    /// <summary>
    /// Abstract root of the daily-use tree. Every concrete class in this file except
    /// PriceUpdateEvent, VendingMachineEvent and PickedAssemblyItem reaches it through
    /// ServiceEvent. Its public getters satisfy the read-only members of IItemCategoryProvider, and
    /// its settable suffixed purchase properties satisfy IPurchasePropertiesEvent.
    /// </summary>
    public abstract class DailyUseEvent : DeviceEvent, IItemCategoryProvider, IPurchasePropertiesEvent, ILegacyCustomFieldsType, ILegacyCustomFieldValuesType, IExtraFieldsType
    {
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }

        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        /// <summary>
        /// Has no initializer and is null unless assigned. StockOptimizationUpdateEvent and
        /// PriceUpdateEvent use the same sequence type.
        /// </summary>
        public IEnumerable<TranslationUnit> ItemTranslations { get; set; }
        public string OrderCode { get; set; }
        public int? ItemType { get; set; }
        public string ItemTypeText { get; set; }
        public string ItemOwnClassification { get; set; }
        
        public string GLAccount { get; set; }
        
        public string LotNumber { get; set; }
        
        public string CustomField1 { get; set; }

        public string CustomField1Name { get; set; }

        public string CustomField2 { get; set; }

        public string CustomField2Name { get; set; }

        public string CustomField3 { get; set; }
        public string CustomField3Name { get; set; }

        public string AcquisitionType { get; set; }

        public string ServiceType { get; set; }

        public string OrderId { get; set; }

        public string OrderReference { get; set; }
        public string SerialNumber { get; set; }
        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string CategoryPath { get; set; }
        public string StockLocationId { get; set; }
        public string StockLocationName { get; set; }
        public string StockId { get; set; }
        public string StockName { get; set; }
        public string VendorId { get; set; }
        public string VendorBusinessId { get; set; }
        public string VendorName { get; set; }
        public string ManufacturerId { get; set; }
        public string ManufacturerBusinessId { get; set; }
        public string ManufacturerName { get; set; }
        public string ManufacturerItemId { get; set; }
        public int? LeadTimeInDays { get; set; }
        public int? ServiceLeadTimeInDays { get; set; }
        public decimal? ServicePrice { get; set; }
        public int? MinQuantityForService { get; set; }
        public string StockLocationRule { get; set; }
        /// <summary>
        /// Quantity is a non-nullable int and defaults to 0. QuantityBeforeTransaction is nullable,
        /// so a missing prior quantity stays distinguishable from a real zero.
        /// </summary>
        public int Quantity { get; set; }
        public int? PackageQuantity { get; set; }
        public int? PurchasePackageQuantity { get; set; }
        public int? QuantityBeforeTransaction { get; set; }
        public bool IsConsignment { get; set; }
        public bool IsAssembly { get; set; }
        
        public bool IsSerialized { get; set; }

        public string UnitOfMeasure { get; set; }

        public string Currency { get; set; }

        public string CurrencyPosition { get; set; }

        /// <summary>
        /// The 2 suffix on these five properties keeps them apart from the PurchaseCurrency,
        /// PurchaseCurrencyPosition and PurchaseUnitOfMeasure of IPurchaseQuantityEvent.
        /// PurchaseQuantityServiceEvent declares those properties on the same objects, so without
        /// the suffix the names would collide.
        /// </summary>
        public decimal? PurchasePricePerPiece2 { get; set; }

        public decimal? PurchaseGrossPricePerPiece2 { get; set; }

        public string PurchaseCurrency2 { get; set; }

        public string PurchaseCurrencyPosition2 { get; set; }

        public string PurchaseUnitOfMeasure2 { get; set; }

        /// <summary>
        /// Open-ended values keyed by string. It has no initializer, so readers can meet null as
        /// well as an empty dictionary.
        /// </summary>
        public IDictionary<string, object> ExtraFields { get; set; }
    }

    public class GoodsReceivedEvent : PurchaseQuantityServiceEvent, IPurchaseQuantityEvent
    {
        /// <summary>
        /// Non-nullable, unlike the nullable TotalPrice on RestockEvent and
        /// CancelOrderQuantityEvent, so an unset price reads as 0 here.
        /// </summary>
        public decimal TotalPrice { get; set; }
        public string LineReference { get; set; }
    }

    public class InventoryEvent : ServiceEvent
    {
        /// <summary>
        /// Non-nullable like the inherited Quantity, so both read 0 when unset. StandardCost is
        /// nullable and stays null when not supplied.
        /// </summary>
        public int ExpectedQuantity { get; set; }
        public string Reason { get; set; }
        public decimal? StandardCost { get; set; }
    }

    /// <summary>
    /// Not an event: a reduced copy of item data for one entry of AssemblyCreatedEvent.PickedItems.
    /// Positions is held as a single string rather than a collection.
    /// </summary>
    public class PickedAssemblyItem
    {
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        public int? ItemType { get; set; }
        public string GLAccount { get; set; }
        public int Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        public string Positions { get; set; }
    }

    /// <summary>
    /// Inherits from WithdrawEvent, which adds nothing over ServiceEvent. The cost-allocation block
    /// below is declared separately on PickEvent, ReturnEvent and UsageCostEvent rather than in a
    /// shared base, so a change to one class does not reach the other two.
    /// </summary>
    public class PickEvent : WithdrawEvent, ICostAllocationEvent
    {
        /// <summary>
        /// Each index n from 0 through 7 has five strings: LevelnId, LevelnName, DefinitionnId,
        /// DefinitionnValue and Valuen. PhysicalLevelId and CostCarrier0 to CostCarrier7 complete
        /// the block.
        /// </summary>
        public string Level0Id { get; set; }
        public string Level0Name { get; set; }
        public string Definition0Id { get; set; }
        public string Definition0Value { get; set; }
        public string Value0 { get; set; }
        public string Level1Id { get; set; }
        public string Level1Name { get; set; }
        public string Definition1Id { get; set; }
        public string Definition1Value { get; set; }
        public string Value1 { get; set; }
        public string Level2Id { get; set; }
        public string Level2Name { get; set; }
        public string Definition2Id { get; set; }
        public string Definition2Value { get; set; }
        public string Value2 { get; set; }
        public string Level3Id { get; set; }
        public string Level3Name { get; set; }
        public string Definition3Id { get; set; }
        public string Definition3Value { get; set; }
        public string Value3 { get; set; }
        public string Level4Id { get; set; }
        public string Level4Name { get; set; }
        public string Definition4Id { get; set; }
        public string Definition4Value { get; set; }
        public string Value4 { get; set; }
        public string Level5Id { get; set; }
        public string Level5Name { get; set; }
        public string Definition5Id { get; set; }
        public string Definition5Value { get; set; }
        public string Value5 { get; set; }
        public string Level6Id { get; set; }
        public string Level6Name { get; set; }
        public string Definition6Id { get; set; }
        public string Definition6Value { get; set; }
        public string Value6 { get; set; }
        public string Level7Id { get; set; }
        public string Level7Name { get; set; }
        public string Definition7Id { get; set; }
        public string Definition7Value { get; set; }
        public string Value7 { get; set; }
        public string PhysicalLevelId { get; set; }
        public string PickListId { get; set; }
        public string PickListName { get; set; }
        public string PickListExternalId { get; set; }
        /// <summary>
        /// Nullable, and the only price here. PickEvent has no purchase totals because it does not
        /// derive from PurchaseQuantityServiceEvent.
        /// </summary>
        public decimal? TotalPrice { get; set; }
        public string CostCarrier0 { get; set; }
        public string CostCarrier1 { get; set; }
        public string CostCarrier2 { get; set; }
        public string CostCarrier3 { get; set; }
        public string CostCarrier4 { get; set; }
        public string CostCarrier5 { get; set; }
        public string CostCarrier6 { get; set; }
        public string CostCarrier7 { get; set; }
    }

    /// <summary>
    /// Gets the purchase totals and IPurchaseQuantityEvent through its base without restating the
    /// interface. Its price is named Price, not TotalPrice as on the sibling classes.
    /// </summary>
    public class PickForServiceEvent : PurchaseQuantityServiceEvent
    {
        public decimal? Price { get; set; }
        public string LineReference { get; set; }
    }

    /// <summary>
    /// Extends ServiceEvent directly, so unlike PickForServiceEvent it has no purchase totals and
    /// no LineReference.
    /// </summary>
    public class PickForTransferEvent : ServiceEvent
    {
        public decimal? Price { get; set; }
    }

    /// <summary>
    /// Adds no members; it differs from the other ServiceEvent subclasses only by its type.
    /// </summary>
    public class PlacementEvent : ServiceEvent
    {
    }

    /// <summary>
    /// Derives from Event rather than DeviceEvent, so under single inheritance it cannot also
    /// extend DailyUseEvent. It therefore repeats most of the item, category, vendor, manufacturer
    /// and purchase fields here, and it has no Quantity, stock or location fields.
    /// </summary>
    public class PriceUpdateEvent : Event, IItemCategoryProvider, IPurchasePropertiesEvent, ILegacyCustomFieldsType, ILegacyCustomFieldValuesType, IExtraFieldsType
    {
        public string Username { get; set; }
        public string UserFullName { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }
        public IEnumerable<TranslationUnit> ItemTranslations { get; set; }
        public int? ItemType { get; set; }
        public string ItemTypeText { get; set; }
        public string ItemOwnClassification { get; set; }
        public bool IsAssembly { get; set; }
        public bool IsSerialized { get; set; }
        public string GLAccount { get; set; }
        public string OrderCode { get; set; }
        public string CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string CategoryPath { get; set; }
        public string CustomField1 { get; set; }
        public string CustomField1Name { get; set; }
        public string CustomField2 { get; set; }
        public string CustomField2Name { get; set; }
        public string CustomField3 { get; set; }
        public string CustomField3Name { get; set; }
        public string VendorId { get; set; }
        public string VendorBusinessId { get; set; }
        public string VendorName { get; set; }
        public string ServiceVendorId { get; set; }
        public string ServiceVendorBusinessId { get; set; }
        public string ServiceVendorName { get; set; }
        public string ServiceCode { get; set; }
        public string ManufacturerId { get; set; }
        public string ManufacturerBusinessId { get; set; }
        public string ManufacturerName { get; set; }
        public string ManufacturerItemId { get; set; }
        public int? LeadTimeInDays { get; set; }
        public int? ServiceLeadTimeInDays { get; set; }
        public decimal? ServicePrice { get; set; }
        public int? MinQuantityForService { get; set; }
        public int? PurchasePackageQuantity { get; set; }
        /// <summary>
        /// OriginalStandardCost is nullable and NewStandardCost is not. A first cost can be
        /// recorded as null to 12.50, for example, while an unset new cost reads 0.
        /// </summary>
        public decimal? OriginalStandardCost { get; set; }
        public decimal NewStandardCost { get; set; }
        public string UnitOfMeasure { get; set; }
        public string Currency { get; set; }
        public string CurrencyPosition { get; set; }
        public decimal? PurchasePricePerPiece2 { get; set; }
        public decimal? PurchaseGrossPricePerPiece2 { get; set; }
        public string PurchaseCurrency2 { get; set; }
        public string PurchaseCurrencyPosition2 { get; set; }
        public string PurchaseUnitOfMeasure2 { get; set; }

        public IDictionary<string, object> ExtraFields { get; set; }
    }

    /// <summary>
    /// Abstract layer that adds the purchase totals and quantity of IPurchaseQuantityEvent.
    /// CancelOrderQuantityEvent, GoodsReceivedEvent, PickForServiceEvent, ScrapOrderQuantityEvent
    /// and RestockEvent derive from it, and ReturnEvent, RecycleEvent and ScrapEvent derive from it
    /// through RestockEvent.
    /// </summary>
    public abstract class PurchaseQuantityServiceEvent : ServiceEvent, IPurchaseQuantityEvent
    {
        public decimal? PurchaseTotalPrice { get; set; }
        public decimal? PurchaseTotalGrossPrice { get; set; }
        public string PurchaseCurrency { get; set; }
        public string PurchaseCurrencyPosition { get; set; }
        public string PurchaseUnitOfMeasure { get; set; }
        /// <summary>
        /// A nullable decimal, unlike the int Quantity on DailyUseEvent, so a purchase quantity can
        /// be fractional, such as 2.5, or absent.
        /// </summary>
        public decimal? PurchasedQuantity { get; set; }
    }

    /// <summary>
    /// Inherits all of ReturnEvent, including the cost-allocation block and the restock totals, and
    /// adds only Reason. ScrapEvent has the same shape.
    /// </summary>
    public class RecycleEvent : ReturnEvent
    {
        public string Reason { get; set; }
    }

    public class RestockEvent : PurchaseQuantityServiceEvent, IPurchaseQuantityEvent
    {
        public decimal? TotalPrice { get; set; }
        public string LineReference { get; set; }
    }

    /// <summary>
    /// Derives from RestockEvent, so a return also carries TotalPrice, LineReference and the
    /// purchase totals. TypeOfReturn and AssignmentRule exist only here and on its subclasses, not
    /// on PickEvent or UsageCostEvent.
    /// </summary>
    public class ReturnEvent : RestockEvent, ICostAllocationEvent
    {
        public string TypeOfReturn { get; set; }
        public string Level0Id { get; set; }
        public string Level0Name { get; set; }
        public string Definition0Id { get; set; }
        public string Definition0Value { get; set; }
        public string Value0 { get; set; }
        public string Level1Id { get; set; }
        public string Level1Name { get; set; }
        public string Definition1Id { get; set; }
        public string Definition1Value { get; set; }
        public string Value1 { get; set; }
        public string Level2Id { get; set; }
        public string Level2Name { get; set; }
        public string Definition2Id { get; set; }
        public string Definition2Value { get; set; }
        public string Value2 { get; set; }
        public string Level3Id { get; set; }
        public string Level3Name { get; set; }
        public string Definition3Id { get; set; }
        public string Definition3Value { get; set; }
        public string Value3 { get; set; }
        public string Level4Id { get; set; }
        public string Level4Name { get; set; }
        public string Definition4Id { get; set; }
        public string Definition4Value { get; set; }
        public string Value4 { get; set; }
        public string Level5Id { get; set; }
        public string Level5Name { get; set; }
        public string Definition5Id { get; set; }
        public string Definition5Value { get; set; }
        public string Value5 { get; set; }
        public string Level6Id { get; set; }
        public string Level6Name { get; set; }
        public string Definition6Id { get; set; }
        public string Definition6Value { get; set; }
        public string Value6 { get; set; }
        public string Level7Id { get; set; }
        public string Level7Name { get; set; }
        public string Definition7Id { get; set; }
        public string Definition7Value { get; set; }
        public string Value7 { get; set; }
        public string PhysicalLevelId { get; set; }
        public string AssignmentRule { get; set; }
        public string CostCarrier0 { get; set; }
        public string CostCarrier1 { get; set; }
        public string CostCarrier2 { get; set; }
        public string CostCarrier3 { get; set; }
        public string CostCarrier4 { get; set; }
        public string CostCarrier5 { get; set; }
        public string CostCarrier6 { get; set; }
        public string CostCarrier7 { get; set; }
    }

    public class ScrapEvent : ReturnEvent
    {
        public string Reason { get; set; }
    }

    /// <summary>
    /// Extends PurchaseQuantityServiceEvent directly, not ScrapEvent, so it has Reason and the
    /// totals but no cost-allocation fields.
    /// </summary>
    public class ScrapOrderQuantityEvent : PurchaseQuantityServiceEvent
    {
        public string Reason { get; set; }
        public decimal? TotalPrice { get; set; }
        public string LineReference { get; set; }
    }

    /// <summary>
    /// Abstract layer between DailyUseEvent and the concrete events that adds the service vendor
    /// and service code. PriceUpdateEvent declares the same four properties itself.
    /// </summary>
    public abstract class ServiceEvent : DailyUseEvent
    {
        public string ServiceVendorId { get; set; }
        public string ServiceVendorBusinessId { get; set; }
        public string ServiceVendorName { get; set; }
        public string ServiceCode { get; set; }
    }

    /// <summary>
    /// UsageCost is a non-nullable decimal, so an unset cost reads 0. LinkedEventId is a string,
    /// the same type as IEvent.Id.
    /// </summary>
    public class UsageCostEvent : ServiceEvent, ICostAllocationEvent
    {
        public decimal UsageCost { get; set; }
        
        public string LinkedEventId { get; set; }

        public string Level0Id { get; set; }
        public string Level0Name { get; set; }
        public string Definition0Id { get; set; }
        public string Definition0Value { get; set; }
        public string Value0 { get; set; }
        public string Level1Id { get; set; }
        public string Level1Name { get; set; }
        public string Definition1Id { get; set; }
        public string Definition1Value { get; set; }
        public string Value1 { get; set; }
        public string Level2Id { get; set; }
        public string Level2Name { get; set; }
        public string Definition2Id { get; set; }
        public string Definition2Value { get; set; }
        public string Value2 { get; set; }
        public string Level3Id { get; set; }
        public string Level3Name { get; set; }
        public string Definition3Id { get; set; }
        public string Definition3Value { get; set; }
        public string Value3 { get; set; }
        public string Level4Id { get; set; }
        public string Level4Name { get; set; }
        public string Definition4Id { get; set; }
        public string Definition4Value { get; set; }
        public string Value4 { get; set; }
        public string Level5Id { get; set; }
        public string Level5Name { get; set; }
        public string Definition5Id { get; set; }
        public string Definition5Value { get; set; }
        public string Value5 { get; set; }
        public string Level6Id { get; set; }
        public string Level6Name { get; set; }
        public string Definition6Id { get; set; }
        public string Definition6Value { get; set; }
        public string Value6 { get; set; }
        public string Level7Id { get; set; }
        public string Level7Name { get; set; }
        public string Definition7Id { get; set; }
        public string Definition7Value { get; set; }
        public string Value7 { get; set; }
        public string PhysicalLevelId { get; set; }
        public string CostCarrier0 { get; set; }
        public string CostCarrier1 { get; set; }
        public string CostCarrier2 { get; set; }
        public string CostCarrier3 { get; set; }
        public string CostCarrier4 { get; set; }
        public string CostCarrier5 { get; set; }
        public string CostCarrier6 { get; set; }
        public string CostCarrier7 { get; set; }
    }

    /// <summary>
    /// Extends DeviceEvent directly, so it has none of the DailyUseEvent item fields and refers to
    /// the item only through ItemId and StockLocationId. ExpectedQuantity is nullable but Quantity
    /// is not, so Quantity reads 0 when unset.
    /// </summary>
    public class VendingMachineEvent : DeviceEvent
    {
        public VendingMachineEventType Action { get; set; }
        public string AdapterType { get; set; }
        /// <summary>
        /// Declared as a short, so values above 32767 do not fit.
        /// </summary>
        public short CommunicationPort { get; set; }
        public string Address { get; set; }
        public string CompartmentAddress { get; set; }
        public int? ExpectedQuantity { get; set; }
        public string Description { get; set; }
        public string ItemId { get; set; }
        public string StockLocationId { get; set; }
        public string StockLocationRule { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>
    /// Adds no members over ServiceEvent. PickEvent derives from it, so a type check for
    /// WithdrawEvent also matches PickEvent instances.
    /// </summary>
    public class WithdrawEvent : ServiceEvent
    {
    }
}
