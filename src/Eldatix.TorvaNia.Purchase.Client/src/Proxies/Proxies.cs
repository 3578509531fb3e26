using System;
using Eldatix.TorvaNia.Purchase.Notifications;

namespace Eldatix.TorvaNia.Purchase.Client.Proxies
{
    /// <summary>
    /// Order data of the reporting export (PurchaseOrdersReporting/GetReportingData). No caller reads a field of it.
    /// </summary>
    public class ReportingOrderDataProxy
    {
    }

    /// <summary>
    /// A line of an active order, with the stock and device of its order.
    /// </summary>
    public class ActiveOrderItemProxy
    {
        public string Id { get; set; }
        public string OrderId { get; set; }
        public string StockId { get; set; }
        public string DeviceId { get; set; }
        public string ItemId { get; set; }
        public int TotalQuantity { get; set; }
        public int? CancelledQuantity { get; set; }
        public int? RestockedQuantity { get; set; }
        public DateTimeOffset? ExpectedDate { get; set; }
    }

    public class ScheduledScriptProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class PurchaseOrderProxy
    {
        public string OrderId { get; set; }
        public string VendorId { get; set; }
        public string VendorName { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
    }

    public class OrderProxy
    {
        public string Id { get; set; }
        public string OrderId { get; set; }
        public string OrderType { get; set; }
        public string Reference { get; set; }
    }

    /// <summary>
    /// An item and one order in progress that holds it.
    /// </summary>
    public class ItemOrderPairProxy
    {
        public string ItemId { get; set; }
        public string OrderId { get; set; }
    }

    /// <summary>
    /// Upper bounds (cumulative percentage of total cost) of the A, B and C item classes.
    /// </summary>
    public class ItemClassificationSettingsProxy
    {
        public decimal OwnClassificationA { get; set; }
        public decimal OwnClassificationB { get; set; }
        public decimal OwnClassificationC { get; set; }
    }

    public class ConsignmentInvoiceSettingsProxy
    {
        public bool AllowConsignment { get; set; }
    }

    public class TranslationProxy
    {
        public string CultureCode { get; set; }
        public string Translation { get; set; }
    }

    /// <summary>
    /// Delivery precision of an order line: what was ordered, received and cancelled, and when it was expected.
    /// </summary>
    public class PurchaseOrderItemProxy
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemExternalId { get; set; }
        public string ItemName { get; set; }
        public TranslationProxy[] ItemDescriptions { get; set; }
        public int? ReceivedQuantity { get; set; }
        public int? CanceledQuantity { get; set; }
        public int TotalQuantity { get; set; }
        public string VendorId { get; set; }
        public string VendorName { get; set; }
        public string OrderCode { get; set; }
        public DateTimeOffset? ExpectedDate { get; set; }
        public int CustomerId { get; set; }
    }

    public class OrderTemplateProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }

    public class OrderTemplateIdProxy
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Body of the PurchaseCustomNotifications actions: the service's purchase notification, here with the
    /// scrapped service item's fields.
    /// </summary>
    public class NotificationProxy : PurchaseNotificationBase
    {
        public string ItemId { get; set; }
        public int ScrappedQuantity { get; set; }
    }

    /// <summary>
    /// Body of the transfer list notification actions: the service's transfer list notification.
    /// </summary>
    public class TransferListNotificationProxy : TransferListNotification
    {
    }

    /// <summary>
    /// A setting's default as the Purchase service answers it (PurchaseSettingGroup/GetSettingDefaults).
    /// </summary>
    public class SettingValueProxy
    {
        public string Id { get; set; }

        public string SettingGroupId { get; set; }

        public string DataType { get; set; }

        public string AllowedValues { get; set; }

        public string Value { get; set; }
    }
}
