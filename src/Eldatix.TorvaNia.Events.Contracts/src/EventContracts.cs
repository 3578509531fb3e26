/*
 * Shared vocabulary for the event classes. Three enums classify an event by category, severity and
 * type. Four interfaces describe an event's identity and the item-category and purchase data that
 * several event classes expose, so code can read those fields without knowing the concrete class,
 * for example through IItemCategoryProvider on DailyUseEvent, PriceUpdateEvent and PurchasedEvent.
 */
using Eldatix.TorvaNia.Events.Contracts.Administration;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using System;

namespace Eldatix.TorvaNia.Events.Contracts
{
    /// <summary>
    /// Members carry explicit values from 1 to 111 with none at 0, so default(EventCategory) names
    /// no member; ChangeEvent.Category uses the nullable form. Because the values are explicit,
    /// adding a member with a new number leaves the existing values unchanged.
    /// </summary>
    public enum EventCategory
    {
        ApplicationStart = 1,
        ApplicationClose = 2,
        ApplicationError = 3,
        DdsError = 4,
        SynchronizationInfo = 5,
        SynchronizationError = 6,
        TaskStart = 7,
        TaskFinish = 8,
        TaskFailure = 9,
        UnhandledException = 10,
        UiException = 11,
        VendingMachineActionFailed = 12,
        MatchingItems = 13,
        ScheduledReports = 14,
        ERP = 15,
        B2B = 16,
        Customers = 17,
        ItemImportError = 18,
        Stock = 19,
        VendingMachine = 20,
        AutoUpdate = 21,
        LoadingDataFailure = 22,
        APUserLogin = 23,
        SFIUserLogin = 24,
        LocationOpenedForPick = 25,
        LocationOpened = 26,
        RetrieveDoorStatus = 27,
        LockMachine = 28,
        PositionLightOn = 29,
        ShowColumn = 30,
        LocationOpenedForService = 31,
        LocationOpenedForTransfer = 32,
        LocationOpenedForReturn = 33,
        LocationOpenedForRecycle = 34,
        LocationOpenedForWithdraw = 35,
        LocationOpenedForRestock = 36,
        LocationClosed = 37,
        LocationLocked = 38,
        LocationDispensed = 39,
        LocationLightOn = 40,
        CancelPickMany = 41,
        CancelWithdrawMany = 42,
        ItemDispenseFailed = 43,
        ItemDispenseFailedMissingPosition = 44,
        ReopenLocation = 45,
        UnexpectedQuantityDispensed = 46,
        ReopenRolo = 47,
        TrackDoorStatus = 48,
        ActionRequired = 49,
        ActionDone = 50,
        OrderFailure = 51,
        InvoiceFailure = 52,
        OrderSent = 53,
        InvoiceSent = 54,
        OrderSendingFailed = 55,
        InvoiceSendingFailed = 56,
        SynchronizationDelayed = 57,
        AssemblyItemRelation = 58,
        CostAllocationSet = 59,
        CostAllocationLevel = 60,
        CostAllocationLevelType = 61,
        CostAllocationDefinition = 62,
        CostAllocationInstance = 63,
        Currency = 64,
        ConsignmentInvoice = 65,
        ConsignmentInvoiceItem = 66,
        ConsignmentInvoiceSendStatus = 67,
        CustomId = 68,
        Device = 69,
        DeviceInformation = 70,
        Document = 71,
        Item = 72,
        ItemTranslation = 73,
        ItemDeviceAssignment = 74,
        ItemLocationAssignment = 75,
        Manufacturer = 76,
        Order = 77,
        OrderSendStatus = 78,
        ProductAccessGroup = 79,
        PurchaseOrderItem = 80,
        Shift = 81,
        ServiceList = 82,
        ServiceListItem = 83,
        ScheduledScript = 84,
        SparePartRelation = 85,
        PickList = 86,
        StorageDevice = 87,
        StorageModule = 88,
        StockLocation = 89,
        SerializedItemInstanceComment = 90,
        SerializedItemInstance = 91,
        TransferList = 92,
        TransferListItem = 93,
        User = 94,
        UserGroup = 95,
        Vendor = 96,
        ScheduledCustomScript = 97,
        CustomField = 98,
        Proxy = 99,
        Ftp = 100,
        Email = 101,
        PickListItemRelation = 102,
        PickListCARelation = 103,
        PickListUserRelation = 104,
        PickListUserGroupRelation = 105,
        System = 106,
        SystemFailure = 107,
        APSAdmin = 108,
        Accessories = 109,
        TcpBulkSynchronization = 110,
        Service = 111
    }

    /// <summary>
    /// Values are implicit: None is 0 and the default, then Information 1, Warning 2, Critical 3,
    /// Error 4 and Append 5.
    /// </summary>
    public enum EventSeverity
    {
        None,
        Information,
        Warning,
        Critical,
        Error,
        Append,
        /// <summary>
        /// Informational and Info are aliases with value 1, so they compare equal to Information,
        /// and ToString on that value may return any of the three names.
        /// </summary>
        Informational = Information,
        Info = Information
    }

    /// <summary>
    /// Explicit values with gaps at 0, 3 and 5, so a default EventType, or a cast from 3 or 5, is
    /// not a named member; for example, (EventType)5 prints as 5.
    /// </summary>
    public enum EventType
    {
        Pick = 1,
        Return = 2,
        Inventory = 4,
        Withdraw = 6,
        Restock = 7,
        Purchase = 8,
        UsageCost = 9,
        Scrap = 10,
        System = 11,
        VendingMachine = 12,
        Comment = 13,
        Recycle = 14,
        PickForTransfer = 15,
        PickForService = 16,
        GoodsReceived = 17,
        CancelOrderQuantity = 18,
        ScrapOrderQuantity = 19,
        PriceUpdate = 20,
        AssemblyCreated = 21,
        Placement = 22,
        StockOptimizationUpdate = 23,
        EntityCreated = 24,
        EntityDeleted = 25,
        UseItem = 26,
        Consumption = 27,
        Purchased = 28,
        CancelQuantity = 29,
        CreatePlacement = 30,
        PlacementNormal = 31,
        WithdrawalNormal = 32,
        InventoryUpdate = 33,
        StockInSerialized = 34,
        DeviceTransferStockEvent = 35
    }

    /// <summary>
    /// Identity and classification read through this interface: a string Id, an EventType, an
    /// EventSeverity and a DateTimeOffset time stamp that keeps its UTC offset.
    /// </summary>
    public interface IEvent
    {
        string Id { get; set; }
        EventType Type { get; set; }
        EventSeverity Severity { get; set; }
        DateTimeOffset TimeStamp { get; set; }
    }

    /// <summary>
    /// Requires only getters, so the settable public properties on the event classes satisfy it.
    /// DailyUseEvent, PriceUpdateEvent and PurchasedEvent declare it.
    /// </summary>
    public interface IItemCategoryProvider
    {
        string CategoryId { get; }
        string CategoryName { get; }
        string CategoryPath { get; }
    }

    /// <summary>
    /// Per-piece purchase prices and units, implemented by DailyUseEvent and PriceUpdateEvent. The
    /// 2 suffix keeps the names distinct from IPurchaseQuantityEvent, so one class can implement
    /// both.
    /// </summary>
    public interface IPurchasePropertiesEvent
    {
        decimal? PurchasePricePerPiece2 { get; set; }
        decimal? PurchaseGrossPricePerPiece2 { get; set; }
        string PurchaseCurrency2 { get; set; }
        string PurchaseCurrencyPosition2 { get; set; }
        string PurchaseUnitOfMeasure2 { get; set; }
    }

    /// <summary>
    /// Purchase totals and quantity, implemented by PurchaseQuantityServiceEvent and therefore by
    /// every class that derives from it.
    /// </summary>
    public interface IPurchaseQuantityEvent
    {
        decimal? PurchaseTotalPrice { get; set; }
        decimal? PurchaseTotalGrossPrice { get; set; }
        string PurchaseCurrency { get; set; }
        string PurchaseCurrencyPosition { get; set; }
        string PurchaseUnitOfMeasure { get; set; }
        decimal? PurchasedQuantity { get; set; }
    }
}
