using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Purchase.Client.Proxies;
using Eldatix.TorvaNia.Purchase.Contracts.Views;

namespace Eldatix.TorvaNia.Purchase.Client
{
    /// <summary>
    /// Client of the Purchase service (OData and Web API under {AdministrationBaseUri}/Purchase/).
    /// </summary>
    public interface IPurchaseClient
    {
        Task<IEnumerable<ReportingOrderDataProxy>> GetReportingOrderDataAsync();

        Task<IEnumerable<ActiveOrderItemProxy>> GetActiveOrderItemsAsync();

        Task<string> GetScheduledScriptNameAsync(string scriptId);

        Task<string> GetScheduledCustomScriptNameAsync(string scriptId);

        Task<IEnumerable<ScheduledScriptProxy>> GetScheduledScriptsWithCustomField(IEnumerable<string> customFieldIds);

        Task<IEnumerable<InActiveOrderView>> GetActiveOrderViewItemsAsync(IEnumerable<InActiveOrderCheckRecord> itemsToCheck);

        Task<Order> GetOpenedOrderAsync(string id);

        Task<Order> GetOrderAsync(string id);

        Task<IEnumerable<Order>> GetOrdersByOrderIdAsync(string orderId);

        Task<Order> GetActiveOrderAsync(string id);

        Task<IEnumerable<Order>> GetActiveOrdersAsync(DateTimeOffset from);

        Task<IEnumerable<string>> GetOpenedOrderIdsFromVendorAsync(string vendorId);

        Task<IEnumerable<string>> GetOpenedOrderIdsFromStockAsync(string stockId);

        Task<IEnumerable<PurchaseOrderProxy>> GetOpenedOrdersForVendorAsync(string vendorId);

        Task<IEnumerable<PurchaseOrderProxy>> GetOpenedOrdersForStockAsync(string stockId);

        Task<IEnumerable<PurchaseOrderProxy>> GetOpenedOrdersForItemAsync(string itemId);

        Task<IEnumerable<OrderProxy>> GetOrdersAsync();

        Task<IEnumerable<OrderProxy>> GetAllOrdersAsync(IReadOnlyCollection<string> orderIds = null);

        Task<IEnumerable<string>> GetOpenedOrderIdsFromItemAsync(string itemId);

        Task<IReadOnlyCollection<ItemOrderPairProxy>> GetInProgressOrderIdsForItemsAsync(IReadOnlyCollection<string> itemIds);

        Task<IEnumerable<string>> GetOpenedOrderIdsFromDeviceAsync(string deviceId);

        Task<IEnumerable<PurchaseOrderProxy>> GetOpenedOrdersForDeviceAsync(string deviceId);

        Task<IEnumerable<Order>> GetOpenedOrdersAsync(ScheduledScript script);

        Task<IEnumerable<Order>> GetOpenedServiceOrdersAsync(ScheduledScript script);

        Task<ItemClassificationSettingsProxy> GetItemClassificationSettingsAsync();

        Task<ConsignmentInvoiceSettingsProxy> GetConsignmentInvoiceSettingsAsync();

        Task<Order> CreateOrderAsync(Order order);

        Task<Order> UpdateOrderAsync(Order order);

        Task<PurchaseOrderItem> CreateOrderItemAsync(PurchaseOrderItem purchaseOrderItem);

        Task<ServiceListItem> CreateServiceOrderItemAsync(ServiceListItem orderItem);

        Task<PurchaseOrderItem> UpdateOrderItemAsync(PurchaseOrderItem purchaseOrderItem);

        Task<ServiceListItem> UpdateServiceOrderItemAsync(ServiceListItem orderItem);

        Task<ServiceListItem> UpdateServiceOrderItemFromERPAsync(ServiceListItem orderItem);

        Task<T> CreateOrderItemHistoryAsync<T>(OrderItemHistoryBase orderItemHistory) where T : OrderItemHistoryBase;

        Task<IEnumerable<PurchaseOrderItem>> UpdatePurchaseOrderItemsAsync(IEnumerable<PurchaseOrderItem> purchaseOrderItem);

        Task<PurchaseOrderItem> UpdateOrderItemFromERPAsync(PurchaseOrderItem orderItem);

        Task<T> UpdateOrderItemFromB2BVendorAsync<T>(OrderItemModelBase orderItem) where T: OrderItemModelBase;

        Task<Order> UpdateOrderFromErpAsync(Order order);

        Task<IEnumerable<Order>> GetPurchaseOrderReportAsync(DateTimeOffset? dateFrom, DateTimeOffset dateTo);

        Task<IEnumerable<PurchaseOrderItemProxy>> GetOrderItemPrecisionsAsync(DateTime? dateFrom);

        Task<IEnumerable<OrderHistory>> GetPurchaseOrderChangeAsync(DateTimeOffset? dateFrom, DateTimeOffset dateTo);

        Task<string> PostPurchaseOrderAckAsync(string id, string data);

        Task<OrderTemplate> GetOrderTemplateAsync(string id);

        Task<IEnumerable<OrderTemplateProxy>> GetOrderTemplatesAsync(IEnumerable<string> ids);

        Task<IEnumerable<OrderTemplateIdProxy>> GetOrderTemplatesAsync();

        Task<string> GetPurchaseOrderAckAsync(string id);

        Task<Stream> GetOrderTemplate(string templateId);

        Task<string> CreateOrUpdateDefaultOrderTemplate();

        Task HandleDeviceDeletionAsync(string deviceId, string userName);

        Task SendNewSuggestedOrderNotificationAsync(NotificationProxy notification);

        Task SendOrderSentNotificationAsync(NotificationProxy notification);

        Task SendOrderCancelledNotificationAsync(NotificationProxy notification);

        Task SendLateOrderNotificationAsync(NotificationProxy notification);

        Task SendScrappedServiceItemNotificationAsync(NotificationProxy notification);

        Task SendNoOrderGeneratedNotificationAsync(NotificationProxy notification);

        Task SendTransferListCreatedNotificationAsync(TransferListNotificationProxy notification);

        Task SendTransferListItemsAddedNotificationAsync(TransferListNotificationProxy notification);

        Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetPurchaseSettingDefaultsAsync();
    }

    public interface IPurchaseClientFactory
    {
        IPurchaseClient Create();
    }
}
