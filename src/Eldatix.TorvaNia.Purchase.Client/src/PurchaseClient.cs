/*
 * Wraps the Purchase service of the administration backend, covering orders, order items,
 * templates, settings, scheduled scripts and notifications. Queries and entity writes go through a
 * lazily built OData client, either as typed queries over entity types or as hand-built query
 * URLs; caller-supplied ids in those URLs are passed through EscapeODataLiteral. The remaining
 * calls each get a fresh HttpClient from GetWebApiClient, send or fetch JSON on Web API routes,
 * and check the status with EnsureSuccessStatusCode. Both paths target the same base URI and share
 * the optional access token given to the constructor. Raw OData entries are mapped into proxy
 * objects with the entry helper extensions.
 */
using Newtonsoft.Json;
using IdentityModel.Client;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.OData;
using Eldatix.TorvaNia.Purchase.Client.Extensions;
using Eldatix.TorvaNia.Purchase.Client.Proxies;
using Eldatix.TorvaNia.Purchase.Contracts.Views;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using System.Web;
using ODataClient = Eldatix.TorvaNia.Infrastructure.OData.ODataClient;

namespace Eldatix.TorvaNia.Purchase.Client
{
    public class PurchaseClient : IPurchaseClient
    {
        /// <summary>
        /// Deferred so that no OData configuration or customer lookup happens until the first OData
        /// call. Lazy's default thread-safe mode builds the client once, even when several threads
        /// make their first call at the same time.
        /// </summary>
        private readonly Lazy<ODataClient> _lazyClient;
        /// <summary>
        /// When this is null, GetWebApiClient fetches a token for every Web API call. The same
        /// value is also handed to the OData client configuration.
        /// </summary>
        private readonly string _accessToken;

        /// <summary>
        /// Every OData call reads the client through this property, which forces the Lazy on first
        /// access.
        /// </summary>
        private ODataClient _purchaseClient => _lazyClient.Value;

        /// <summary>
        /// Internal, so instances are created only from within this assembly. The factory runs on
        /// first use, not here, so the customer id read from Thread.CurrentPrincipal belongs to the
        /// thread making the first OData call, not to the constructing thread.
        /// </summary>
        internal PurchaseClient(string accessToken = null)
        {
            _lazyClient = new Lazy<ODataClient>(() => GetODataClient(accessToken));
            _accessToken = accessToken;
        }

        /// <summary>
        /// Plain GET of a JSON array. ConfigureAwait(false) lets the continuations run without
        /// capturing the caller's synchronization context.
        /// </summary>
        public async Task<IEnumerable<ReportingOrderDataProxy>> GetReportingOrderDataAsync()
        {
            using var httpClient = GetWebApiClient();
            var result = await httpClient.GetAsync("PurchaseOrdersReporting/GetReportingData").ConfigureAwait(false);
            result.EnsureSuccessStatusCode();
            var content = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<ReportingOrderDataProxy[]>(content);
        }

        public async Task<IEnumerable<ActiveOrderItemProxy>> GetActiveOrderItemsAsync()
        {
            // Raw OData URL that takes the item's own fields and, through $expand, the parent
            // order's StockId and DeviceId. Only items whose parent order has Status 'Active' are
            // returned.
            var orderItems = await _purchaseClient.Client.FindEntriesAsync(
                "PurchaseOrderItems?$select=Id,OrderId,DeviceId,ItemId,CancelledQuantity,RestockedQuantity,TotalQuantity,ExpectedDate&$expand=Order($select=StockId,DeviceId)&$filter=Order/Status eq 'Active'");
            // The projection is deferred, so this mapping runs again each time the returned
            // sequence is enumerated.
            return orderItems
                .Select(entry => new ActiveOrderItemProxy
                {
                    Id = entry.AsString("Id"),
                    OrderId = entry.AsString("OrderId"),
                    StockId = entry.AsObject("Order").AsString("StockId"),
                    DeviceId = entry.AsString("DeviceId") ??
                               entry.AsObject("Order").AsString("DeviceId"),
                    ItemId = entry.AsString("ItemId"),
                    TotalQuantity = entry.AsInt("TotalQuantity"),
                    CancelledQuantity = entry.AsNullableInt("CancelledQuantity"),
                    RestockedQuantity = entry.AsNullableInt("RestockedQuantity"),
                    ExpectedDate = entry.AsNullableDateTimeOffset("ExpectedDate")
                });
        }

        /// <summary>
        /// Single-column query; FindScalarAsync yields the Name of the scheduled script whose Id
        /// equals scriptId.
        /// </summary>
        public async Task<string> GetScheduledScriptNameAsync(string scriptId)
        {
            return await _purchaseClient.Client.For<ScheduledScript>()
                .Select(s => s.Name)
                .Filter(s => s.Id == scriptId)
                .FindScalarAsync<string>();
        }

        /// <summary>
        /// Same lookup as GetScheduledScriptNameAsync, but against the custom script entity.
        /// </summary>
        public async Task<string> GetScheduledCustomScriptNameAsync(string scriptId)
        {
            return await _purchaseClient.Client.For<ScheduledCustomScript>()
                .Select(s => s.Name)
                .Filter(s => s.Id == scriptId)
                .FindScalarAsync<string>();
        }

        public async Task<IEnumerable<ScheduledScriptProxy>> GetScheduledScriptsWithCustomField(IEnumerable<string> customFieldIds)
        {
            using var webClient = GetWebApiClient();
            // The ids are wrapped as a JSON object with a Value property; a null list serializes
            // as "Value": null.
            var response = await webClient.PostAsync("ScheduledCustomScripts/GetScriptsWithCustomFieldsInFilter",
                new StringContent(JsonConvert.SerializeObject(new
                {
                    Value = customFieldIds
                }), Encoding.UTF8, "application/json"));

            response.EnsureSuccessStatusCode();
            var responseString = await response.Content.ReadAsStringAsync();
            // A null body string maps to an empty array; otherwise the body must be a JSON array
            // of script proxies.
            return responseString == null ? Array.Empty<ScheduledScriptProxy>() : JsonConvert.DeserializeObject<ScheduledScriptProxy[]>(responseString);
        }

        /// <summary>
        /// Unlike the wrapped Value bodies of the other POSTs, the records go out as a bare JSON
        /// array.
        /// </summary>
        public async Task<IEnumerable<InActiveOrderView>> GetActiveOrderViewItemsAsync(IEnumerable<InActiveOrderCheckRecord> itemsToCheck)
        {
            using var client = GetWebApiClient();

            var result = await client.PostAsync("ServiceListItems/GetActiveOrdersItemList",
                new StringContent(JsonConvert.SerializeObject(itemsToCheck), Encoding.UTF8, "application/json")).ConfigureAwait(false);
            result.EnsureSuccessStatusCode();
            var content = await result.Content.ReadAsStringAsync().ConfigureAwait(false);
            return content == null ? Array.Empty<InActiveOrderView>() : JsonConvert.DeserializeObject<InActiveOrderView[]>(content);
        }

        /// <summary>
        /// Loads one order by key with both item collections expanded. It differs from
        /// GetOrderAsync only in the added FilterOpened narrowing.
        /// </summary>
        public async Task<Order> GetOpenedOrderAsync(string id)
        {
            return await _purchaseClient.Client.For<PurchaseOrder>()
                .Expand(order => order.PurchaseOrderItems)
                .Expand(order => order.ServiceListItems)
                .Filter(order => order.Id == id)
                .FilterOpened()
                .FindEntryAsync();
        }

        /// <summary>
        /// Same expanded lookup by key, with no condition beyond the id.
        /// </summary>
        public async Task<Order> GetOrderAsync(string id)
        {
            return await _purchaseClient.Client.For<PurchaseOrder>()
                .Expand(order => order.PurchaseOrderItems)
                .Expand(order => order.ServiceListItems)
                .Filter(order => order.Id == id)
                .FindEntryAsync();
        }

        /// <summary>
        /// Filters on OrderId rather than the key Id and returns every matching order with both
        /// item collections.
        /// </summary>
        public async Task<IEnumerable<Order>> GetOrdersByOrderIdAsync(string orderId)
        {
            return await _purchaseClient.Client.For<PurchaseOrder>()
                .Expand(order => order.PurchaseOrderItems)
                .Expand(order => order.ServiceListItems)
                .Filter(order => order.OrderId == orderId)
                .FindEntriesAsync();
        }

        /// <summary>
        /// Chained Filter calls are combined with "and", so an order matches only if it has this id
        /// and is Active.
        /// </summary>
        public async Task<Order> GetActiveOrderAsync(string id)
        {
            return await _purchaseClient.Client.For<PurchaseOrder>()
                .Expand(order => order.PurchaseOrderItems)
                .Expand(order => order.ServiceListItems)
                .Filter(order => order.Id == id)
                .Filter(order => order.Status == OrderStatus.Active)
                .FindEntryAsync();
        }

        /// <summary>
        /// The bound is exclusive, so orders created exactly at from are left out. Only
        /// SendStatuses is expanded, not the item collections.
        /// </summary>
        public async Task<IEnumerable<Order>> GetActiveOrdersAsync(DateTimeOffset from)
        {
            return await _purchaseClient.Client.For<PurchaseOrder>()
                .Expand(order => order.SendStatuses)
                .Filter(order => order.Status == OrderStatus.Active)
                .Filter(order => order.OrderCreatedDate > from)
                .FindEntriesAsync();
        }

        public async Task<IEnumerable<string>> GetOpenedOrderIdsFromVendorAsync(string vendorId)
        {
            // Selecting only Id means the entries come back with just the key populated; they are
            // then projected to the id strings.
            var result = await _purchaseClient.Client.For<PurchaseOrder>()
                .Filter(order => order.VendorId == vendorId)
                .FilterOpened()
                .Select(order => order.Id)
                .FindEntriesAsync();
            return result.Select(o => o.Id);
        }

        public async Task<IEnumerable<string>> GetOpenedOrderIdsFromStockAsync(string stockId)
        {
            // Same shape as the vendor query, keyed on StockId.
            var result = await _purchaseClient.Client.For<PurchaseOrder>()
                .Filter(order => order.StockId == stockId)
                .FilterOpened()
                .Select(order => order.Id)
                .FindEntriesAsync();
            return result.Select(o => o.Id);
        }

        public async Task<IEnumerable<PurchaseOrderProxy>> GetOpenedOrdersForVendorAsync(string vendorId)
        {
            // The opened statuses New, Suggested and Active are spelled out in the URL. The vendor
            // id is quote-escaped, so a'b is sent inside the literal as a''b.
            var customUrl = $"PurchaseOrders?$filter=(VendorId eq '{EscapeODataLiteral(vendorId)}') and (Status eq 'New' or Status eq 'Suggested' or Status eq 'Active')";
            var orders = await _purchaseClient.Client.FindEntriesAsync(customUrl);
            return orders.AsPurchaseOrders();
        }

        public async Task<IEnumerable<PurchaseOrderProxy>> GetOpenedOrdersForStockAsync(string stockId)
        {
            // Same status set as the vendor query, filtered on StockId instead.
            var customUrl =
                $"PurchaseOrders?$filter=(StockId eq '{EscapeODataLiteral(stockId)}') and (Status eq 'New' or Status eq 'Suggested' or Status eq 'Active')";
            var orders = await _purchaseClient.Client.FindEntriesAsync(customUrl);
            return orders.AsPurchaseOrders();
        }

        public async Task<IEnumerable<PurchaseOrderProxy>> GetOpenedOrdersForItemAsync(string itemId)
        {
            // Calls the service's bound function with the item id as a quoted string parameter.
            var customUrl =
                $"PurchaseOrders/GetActivePurchaseOrderIds(itemId='{EscapeODataLiteral(itemId)}')";

            var orders = await _purchaseClient.Client.FindEntriesAsync(customUrl);
            return orders.AsPurchaseOrders();
        }

        public async Task<IEnumerable<OrderProxy>> GetOrdersAsync()
        {
            // Only Id, OrderId and Type are requested through $select.
            var customUrl = "PurchaseOrders?$select=Id,OrderId,Type";
            var orders = await _purchaseClient.Client.FindEntriesAsync(customUrl);
            return orders.Select(x => new OrderProxy
            {
                Id = x.AsString("Id"),
                OrderId = x.AsString("OrderId"),
                OrderType = x.AsString("Type"),
                Reference = x.AsString("Reference"),
            });
        }

        public async Task<IEnumerable<OrderProxy>> GetAllOrdersAsync(IReadOnlyCollection<string> orderIds = null)
        {
            // Starts from the GetAll function on the PurchaseOrders set; filter and select are
            // layered on before the request is sent.
            var orders = _purchaseClient.Client.For("PurchaseOrders")
                .Function("GetAll");

            // A null or empty orderIds leaves the function call unfiltered.
            if (orderIds?.Count > 0)
            {
                // For ids a and b this builds "(OrderId eq 'a' or OrderId eq 'b')", with each id
                // quote-escaped.
                var filter = $"({string.Join(" or ", orderIds.Select(x => $"{nameof(OrderProxy.OrderId)} eq '{EscapeODataLiteral(x)}'"))})";
                // The filter is applied only while its text stays under 1600 characters. A longer
                // list falls back to the unfiltered call, so the result can then include orders
                // outside orderIds.
                if (filter.Length < 1600)
                {
                    orders = orders.Filter(filter);
                }
            }

            // The selected names come from nameof, so they follow OrderProxy's property names;
            // only Id and OrderId are filled.
            return (await orders.Select(nameof(OrderProxy.Id), nameof(OrderProxy.OrderId)).FindEntriesAsync())
                .Select(x => new OrderProxy
                {
                    Id = x.AsString(nameof(OrderProxy.Id)),
                    OrderId = x.AsString(nameof(OrderProxy.OrderId)),
                });
        }

        public async Task<IEnumerable<string>> GetOpenedOrderIdsFromItemAsync(string itemId)
        {
            // Same bound function as GetOpenedOrdersForItemAsync, with $select=Id so that only the
            // keys are returned.
            var customUrl =
                $"PurchaseOrders/GetActivePurchaseOrderIds(itemId='{EscapeODataLiteral(itemId)}')?$select=Id";

            var orders = await _purchaseClient.Client.FindEntriesAsync(customUrl);
            return orders.Select(x => x.AsString(nameof(Order.Id)));
        }

        public async Task<IReadOnlyCollection<ItemOrderPairProxy>> GetInProgressOrderIdsForItemsAsync(IReadOnlyCollection<string> itemIds)
        {
            using var webClient = GetWebApiClient();
            // POSTs the item ids wrapped in a Value property, the same body shape as
            // GetScheduledScriptsWithCustomField.
            var response = await webClient.PostAsync("PurchaseOrders/GetInProgressOrderIds",
                new StringContent(JsonConvert.SerializeObject(new
                {
                    Value = itemIds
                }), Encoding.UTF8, "application/json"));

            response.EnsureSuccessStatusCode();
            var responseString = await response.Content.ReadAsStringAsync();
            // The response is expected as an object holding a lowercase value array. The anonymous
            // template only tells Json.NET the shape to build.
            var responseObj = JsonConvert.DeserializeAnonymousType(responseString,
                new { value = Array.Empty<ItemOrderPairProxy>() });

            return responseObj.value;
        }

        public async Task<IEnumerable<string>> GetOpenedOrderIdsFromDeviceAsync(string deviceId)
        {
            // Bound device function restricted to Id; the device id is quote-escaped inside the
            // parameter literal.
            var customUrl = $"PurchaseOrders/GetPurchaseOrdersFromDevice(deviceId='{EscapeODataLiteral(deviceId)}')?$select=Id";

            var orders = await _purchaseClient.Client.FindEntriesAsync(customUrl);
            return orders.Select(x => x.AsString(nameof(Order.Id)));
        }

        public async Task<IEnumerable<PurchaseOrderProxy>> GetOpenedOrdersForDeviceAsync(string deviceId)
        {
            // Same device function without $select, so full order entries are mapped to proxies.
            var customUrl = $"PurchaseOrders/GetPurchaseOrdersFromDevice(deviceId='{EscapeODataLiteral(deviceId)}')";

            var orders = await _purchaseClient.Client.FindEntriesAsync(customUrl);
            return orders.AsPurchaseOrders();
        }

        public async Task<IEnumerable<Order>> GetOpenedOrdersAsync(ScheduledScript script)
        {
            // Takes PurchaseOrder-type orders with their items, then adds the FilterOpened and
            // FilterFrom(script) conditions from the extension methods.
            return await _purchaseClient.Client.For<PurchaseOrder>()
                .Expand(order => order.PurchaseOrderItems)
                .Filter(order => order.Type == OrderType.PurchaseOrder)
                .FilterOpened()
                .FilterFrom(script)
                .FindEntriesAsync();
        }

        public async Task<IEnumerable<Order>> GetOpenedServiceOrdersAsync(ScheduledScript script)
        {
            // Service-order counterpart of GetOpenedOrdersAsync, expanding ServiceListItems
            // instead of PurchaseOrderItems.
            return await _purchaseClient.Client.For<PurchaseOrder>()
                .Expand(order => order.ServiceListItems)
                .Filter(order => order.Type == OrderType.ServiceOrder)
                .FilterOpened()
                .FilterFrom(script)
                .FindEntriesAsync();
        }

        public async Task<ItemClassificationSettingsProxy> GetItemClassificationSettingsAsync()
        {
            // Reads the whole PurchaseSettings set and maps every entry. Single throws when the
            // set holds zero entries or more than one, so exactly one settings entry is required.
            return (await _purchaseClient.Client.For("PurchaseSettings").FindEntriesAsync()).Select(
                x => new ItemClassificationSettingsProxy
                {
                    OwnClassificationA = x.AsDecimal("OwnClassificationA"),
                    OwnClassificationB = x.AsDecimal("OwnClassificationB"),
                    OwnClassificationC = x.AsDecimal("OwnClassificationC"),
                }).Single();
        }

        public async Task<ConsignmentInvoiceSettingsProxy> GetConsignmentInvoiceSettingsAsync()
        {
            // Reads the same single settings entry as the classification settings and keeps the
            // same Single rule.
            return (await _purchaseClient.Client.For("PurchaseSettings").FindEntriesAsync()).Select(
                x => new ConsignmentInvoiceSettingsProxy
                {
                    AllowConsignment = x["AllowConsignment"] != null ? (bool)x["AllowConsignment"] : false
                }).Single();
        }

        public async Task<Order> CreateOrderAsync(Order order)
        {
            // GetResourceProperties turns the order into the property set sent as the new entity,
            // and the created entry is returned.
            var orderResource = order.GetResourceProperties();
            return await _purchaseClient.Client.For<PurchaseOrder>().Set(orderResource).InsertEntryAsync();
        }

        public async Task<Order> UpdateOrderAsync(Order order)
        {
            var orderResource = order.GetResourceProperties();
            // The key comes from order.Id. The update runs inside WrapODataClientExceptionAsync,
            // as UpdateOrderItemAsync does and UpdateServiceOrderItemAsync does not.
            return await ODataClient.WrapODataClientExceptionAsync(async () =>
                await _purchaseClient.Client.For<PurchaseOrder>().Set(orderResource).Key(order.Id).UpdateEntryAsync());
        }

        public Task<PurchaseOrderItem> CreateOrderItemAsync(PurchaseOrderItem purchaseOrderItem)
        {
            // Creation and update of items are delegated to the generic helpers on the ODataClient
            // wrapper.
            return _purchaseClient.CreateItemAsync(purchaseOrderItem);
        }

        public Task<ServiceListItem> CreateServiceOrderItemAsync(ServiceListItem orderItem)
        {
            return _purchaseClient.CreateItemAsync(orderItem);
        }

        public Task<PurchaseOrderItem> UpdateOrderItemAsync(PurchaseOrderItem purchaseOrderItem)
        {
            return ODataClient.WrapODataClientExceptionAsync(() => _purchaseClient.UpdateItemAsync(purchaseOrderItem));
        }

        public Task<ServiceListItem> UpdateServiceOrderItemAsync(ServiceListItem orderItem)
        {
            return _purchaseClient.UpdateItemAsync(orderItem);
        }

        public async Task<ServiceListItem> UpdateServiceOrderItemFromERPAsync(ServiceListItem orderItem)
        {
            // The item is serialized to a JSON string and sent as the single value parameter of
            // the UpdateFromErp action, so the action receives text rather than a structured
            // entity.
            var serializedOrderItem = JsonConvert.SerializeObject(orderItem);
            return await _purchaseClient.Client.For<ServiceListItem>().Action("UpdateFromErp").Set(new { value = serializedOrderItem }).ExecuteAsSingleAsync();
        }

        public Task<T> CreateOrderItemHistoryAsync<T>(OrderItemHistoryBase orderItemHistory) where T : OrderItemHistoryBase
        {
            // The cast throws InvalidCastException before any request is sent when the runtime
            // object is not a T.
            return _purchaseClient.CreateItemAsync((T)orderItemHistory);
        }

        public Task<IEnumerable<PurchaseOrderItem>> UpdatePurchaseOrderItemsAsync(IEnumerable<PurchaseOrderItem> purchaseOrderItem)
        {
            // Sends all items in one UpdateMany action call and returns the entities the action
            // yields.
            return _purchaseClient.Client.For<PurchaseOrderItem>().Action("UpdateMany").Set(new { value = purchaseOrderItem }).ExecuteAsEnumerableAsync();
        }

        public async Task<PurchaseOrderItem> UpdateOrderItemFromERPAsync(PurchaseOrderItem orderItem)
        {
            var serializedOrderItem = JsonConvert.SerializeObject(orderItem);
            return await _purchaseClient.Client.For<PurchaseOrderItem>().Action("UpdateFromErp").Set(new { value = serializedOrderItem }).ExecuteAsSingleAsync();
        }

        public async Task<T> UpdateOrderItemFromB2BVendorAsync<T>(OrderItemModelBase orderItem) where T: OrderItemModelBase
        {
            // T selects the entity set whose UpdateFromB2BVendor action is invoked. The argument
            // is serialized by its runtime type.
            var serializedOrderItem = JsonConvert.SerializeObject(orderItem);
            return await _purchaseClient.Client.For<T>().Action("UpdateFromB2BVendor").Set(new { value = serializedOrderItem }).ExecuteAsSingleAsync();
        }

        public async Task<Order> UpdateOrderFromErpAsync(Order order)
        {
            // Clears the three child collections on the caller's own object before serializing, so
            // only order-level fields are sent. The caller's order stays cleared after the call.
            order.PurchaseOrderItems = null;
            order.CalibrationListItems = null;
            order.ServiceListItems = null;
            var serializedOrder = JsonConvert.SerializeObject(order);
            return await _purchaseClient.Client.For<PurchaseOrder>().Action("UpdateFromErp").Set(new { value = serializedOrder }).ExecuteAsSingleAsync();
        }

        public async Task<IEnumerable<Order>> GetPurchaseOrderReportAsync(DateTimeOffset? dateFrom, DateTimeOffset dateTo)
        {
            var purchaseOrderDateFilter = string.Empty;
            // With dateFrom set, the range is after dateFrom up to and including dateTo; without
            // it, everything up to dateTo. UtcDateTime with the O format writes an ISO 8601 UTC
            // value ending in Z.
            if (dateFrom != null)
                purchaseOrderDateFilter = $@" and (OrderCreatedDate gt {dateFrom.Value.UtcDateTime:O}) and (OrderCreatedDate le {dateTo.UtcDateTime:O})";
            else
            {
                purchaseOrderDateFilter = $@" and (OrderCreatedDate le {dateTo.UtcDateTime:O})";
            }

            // Status and Type are interpolated by enum name. Item translations are expanded two
            // levels deep so that each item carries its translation entries.
            var customUrl = $"PurchaseOrders?$expand=PurchaseOrderItems($expand=Translations($expand=TranslationEntry))&$filter=(Status eq '{OrderStatus.Active}') and (Type eq '{OrderType.PurchaseOrder}'){purchaseOrderDateFilter}";

            var orders = await _purchaseClient.Client.FindEntriesAsync(customUrl);
            // Enum.Parse throws ArgumentException if a Type or Status string from the service
            // matches no enum name.
            return orders.Select(x => new Order
            {
                PurchaseOrderItems = x.AsOrderItems("PurchaseOrderItems"),
                DeviceId = x.AsString("DeviceId"),
                DeviceName = x.AsString("DeviceName"),
                OrderId = x.AsString("OrderId"),
                OrderCreatedDate = x.AsDateTimeOffset("OrderCreatedDate"),
                Type = (OrderType)Enum.Parse(typeof(OrderType), x.AsString("Type")),
                Status = (OrderStatus)Enum.Parse(typeof(OrderStatus), x.AsString("Status")),
                StockName = x.AsString("StockName"),
                Reference = x.AsString("Reference"),
                VendorId = x.AsString("VendorId"),
                VendorName = x.AsString("VendorName"),
            });
        }

        public async Task<IEnumerable<PurchaseOrderItemProxy>> GetOrderItemPrecisionsAsync(DateTime? dateFrom)
        {
            // ToBinary packs the DateTime's Kind and ticks into one long, so the action parameter
            // keeps whether the value was local or UTC. A null dateFrom sends DateTime.MinValue
            // encoded the same way.
            var parameters = new Dictionary<string, object>
            {
                {"dateFrom", dateFrom?.ToBinary() ?? DateTime.MinValue.ToBinary() }
            };

            // Invokes the action with ItemDescriptions expanded and reads the result as an array
            // of precision views.
            var data = await _purchaseClient.Client.For<PurchaseOrder>()
                .Action("GetPurchaseOrderItemPrecisions")
                .Expand("ItemDescriptions")
                .Set(parameters)
                .ExecuteAsArrayAsync<OrderItemPrecisionView>();

            var proxies = new List<PurchaseOrderItemProxy>();

            // A null action result is treated as no records, giving an empty list.
            foreach (var record in data ?? new OrderItemPrecisionView[0])
            {
                // ItemDescriptions stays null when the record has none; otherwise each translation
                // is copied into a TranslationProxy.
                proxies.Add(new PurchaseOrderItemProxy
                {
                    Id = record.Id,
                    ItemId = record.ItemId,
                    ItemExternalId = record.ItemExternalId,
                    ItemName = record.ItemName,
                    ItemDescriptions = record.ItemDescriptions?.Select(x => new TranslationProxy
                    {
                        CultureCode = x.CultureCode,
                        Translation = x.Translation
                    }).ToArray(),

                    ReceivedQuantity = record.ReceivedQuantity,
                    CanceledQuantity = record.CanceledQuantity,
                    TotalQuantity = record.TotalQuantity,
                    VendorId = record.VendorId,
                    VendorName = record.VendorName,
                    OrderCode = record.OrderCode,
                    ExpectedDate =  record.ExpectedDate,
                    CustomerId = record.CustomerId,
                });
            }

            return proxies;
        }

        public async Task<IEnumerable<OrderHistory>> GetPurchaseOrderChangeAsync(DateTimeOffset? dateFrom, DateTimeOffset dateTo)
        {
            IEnumerable<OrderHistory> orders;

            // Uses the same range rule as GetPurchaseOrderReportAsync, with dateFrom exclusive and
            // dateTo inclusive. Each history entry comes with its Order expanded.
            if (dateFrom != null)
                orders = await _purchaseClient.Client.For<OrderHistory>()
                .Expand(order => order.Order)
                .Filter(order => order.TimeStamp > dateFrom.Value && order.TimeStamp <= dateTo)
                .FindEntriesAsync();
            else
            {
                orders = await _purchaseClient.Client.For<OrderHistory>()
                .Expand(order => order.Order)
                .Filter(order => order.TimeStamp <= dateTo)
                .FindEntriesAsync();
            }

            return orders;
        }

        public Task<string> PostPurchaseOrderAckAsync(string id, string data)
        {
            using var client = GetWebApiClient();
            // Posts the raw data with StringContent's default text/plain UTF-8 content type. The
            // id goes into the query string as given.
            var result = client.PostAsync($"PurchaseOrderAck/Post?itemId={id}", new StringContent(data)).Result;
            result.EnsureSuccessStatusCode();
            return result.Content.ReadAsStringAsync();
        }

        public async Task<OrderTemplate> GetOrderTemplateAsync(string id)
        {
            // Templates with an empty Name are excluded, and FirstOrDefault gives null when none
            // match.
            var templateItems = await _purchaseClient.Client.For<OrderTemplate>().Filter(order => order.Id == id).Filter(order => order.Name != "").FindEntriesAsync();
            return templateItems.FirstOrDefault();
        }

        public async Task<IEnumerable<OrderTemplateProxy>> GetOrderTemplatesAsync(IEnumerable<string> ids)
        {
            // A null ids means no id restriction, while an empty list returns nothing without
            // making a request.
            if (ids != null && !ids.Any())
            {
                return Enumerable.Empty<OrderTemplateProxy>();
            }

            // The constant-true term is neutral, so for ids x and y the filter reduces to "Id eq
            // 'x' or Id eq 'y'". With null ids it matches everything.
            var idFilter = "(true eq true)";
            if (ids != null)
            {
                idFilter = idFilter + " and " + string.Join(" or ", ids.Select(x => $"{nameof(OrderTemplateProxy.Id)} eq '{EscapeODataLiteral(x)}'"));
            }

            // The id condition is parenthesized before "and Name ne ''", so templates with an
            // empty name are dropped in both cases.
            var orderTemplates = await _purchaseClient.Client.FindEntriesAsync($"OrderTemplates?$filter=({idFilter}) and Name ne ''");
            return orderTemplates.Select(x => new OrderTemplateProxy
            {
                Id = x.AsString(nameof(OrderTemplateProxy.Id)),
                Name = x.AsString(nameof(OrderTemplateProxy.Name)),
                Type = x.AsString(nameof(OrderTemplateProxy.Type)),
            });
        }

        public async Task<IEnumerable<OrderTemplateIdProxy>> GetOrderTemplatesAsync()
        {
            // The same constant-true condition keeps this URL in the shape of the id-filtered
            // overload.
            var idFilter = $"(true eq true)";
            var orderTemplates = await _purchaseClient.Client.FindEntriesAsync($"OrderTemplates?$filter={idFilter} and Name ne ''");
            return orderTemplates.Select(x => new OrderTemplateIdProxy
            {
                Id = x.AsString(nameof(OrderTemplateProxy.Id)),
                Name = x.AsString(nameof(OrderTemplateProxy.Name)),
            });
        }

        public Task<string> GetPurchaseOrderAckAsync(string id)
        {
            using var client = GetWebApiClient();
            // GET counterpart of PostPurchaseOrderAckAsync on the same id-keyed route.
            var result = client.GetAsync($"PurchaseOrderAck/Get?itemId={id}").Result;
            result.EnsureSuccessStatusCode();
            return result.Content.ReadAsStringAsync();
        }

        public async Task<Stream> GetOrderTemplate(string templateId)
        {
            using var client = GetWebApiClient();
            // Returns the template body as a stream read from the response content.
            var result = await client.GetAsync($"OrderTemplateStream/Get?templateId={templateId}");
            result.EnsureSuccessStatusCode();
            return await result.Content.ReadAsStreamAsync();
        }

        public async Task<string> CreateOrUpdateDefaultOrderTemplate()
        {
            using var client = GetWebApiClient();
            // Posts an empty body, and the response text is returned to the caller.
            var result = client.PostAsync(
                $"OrderTemplateStream/CreateOrUpdateDefaultOrderTemplate",
                new StringContent(string.Empty)).Result;
            result.EnsureSuccessStatusCode();
            return await result.Content.ReadAsStringAsync();
        }

        public async Task HandleDeviceDeletionAsync(string deviceId, string userName)
        {
            using var client = GetWebApiClient();
            // Device deletion uses the factory's extended timeout instead of the default.
            client.Timeout = HttpClientProxyFactory.ExtendedTimeout;
            // Both values are wrapped in single quotes in the query. userName is URL-encoded as
            // UTF-8, so a space becomes +, while deviceId is inserted as given.
            var result = await client.GetAsync($"PurchaseOrders/HandleDeviceDeletion?deviceId='{deviceId}'&userName='{HttpUtility.UrlEncode(userName, Encoding.UTF8)}'");
            result.EnsureSuccessStatusCode();
        }

        public async Task SendNewSuggestedOrderNotificationAsync(NotificationProxy notification)
        {
            // Each notification sender differs only in the controller action name it passes to
            // SendNotificationAsync.
            await SendNotificationAsync(notification, "SendNewSuggestedOrderNotification");
        }

        public async Task SendOrderSentNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendOrderSentNotification");
        }

        public async Task SendOrderCancelledNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendOrderCancelledNotification");
        }

        public async Task SendLateOrderNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendLateOrderNotification");
        }

        public async Task SendScrappedServiceItemNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendScrappedServiceItemNotification");
        }

        public async Task SendNoOrderGeneratedNotificationAsync(NotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendNoOrderGeneratedNotification");
        }

        public async Task SendTransferListCreatedNotificationAsync(TransferListNotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendTransferListCreatedNotification");
        }

        public async Task SendTransferListItemsAddedNotificationAsync(TransferListNotificationProxy notification)
        {
            await SendNotificationAsync(notification, "SendTransferListItemsAddedNotification");
        }

        private async Task SendNotificationAsync(object notification, string controllerMethod)
        {
            using var client = GetWebApiClient();
            // The parameter is typed object, so Json.NET serializes the runtime type and every
            // property of the specific proxy is included.
            var serializedjson = JsonConvert.SerializeObject(notification);
            // POSTs the JSON to PurchaseCustomNotifications/{controllerMethod}; a non-success
            // status throws HttpRequestException.
            var result = await client.PostAsync(
                $"PurchaseCustomNotifications/{controllerMethod}",
                new StringContent(serializedjson, Encoding.UTF8, "application/json"));
            result.EnsureSuccessStatusCode();
        }

        public async Task<IReadOnlyDictionary<string, List<SettingValueProxy>>> GetPurchaseSettingDefaultsAsync()
        {
            using HttpClient httpClient = GetWebApiClient();
            var result = await httpClient.GetAsync($"PurchaseSettingGroup/GetSettingDefaults");
            result.EnsureSuccessStatusCode();
            var resultContentString = await result.Content.ReadAsStringAsync();
            // The body must be a JSON object whose keys each map to a list of SettingValueProxy.
            return JsonConvert.DeserializeObject<Dictionary<string, List<SettingValueProxy>>>(resultContentString);
        }

        private static ODataClient GetODataClient(string accessToken)
        {
            // The configuration asks for tasks_client with scope admin_portal_api through the
            // admin portal token provider. The customer id comes from the current thread's
            // principal at the moment this runs.
            var config = new ODataClientConfiguration
            {
                BaseUri = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri + "/Purchase/"),
                Authentication = new ODataClientAuthentication
                {
                    ClientId = "tasks_client",
                    Scope = "admin_portal_api"
                },
                TokenProvider = TokenProviderFactory.AdminPortalInstance,
                CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                AccessToken = accessToken
            };

            return new ODataClient(config);
        }

        private HttpClient GetWebApiClient()
        {
            // The injected token wins. Otherwise a token for the same client and scope as the
            // OData configuration is fetched synchronously on every call.
            var accessToken = _accessToken ??
                              TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").Result;

            // Each call gets its own HttpClient, which the calling method disposes through its
            // using declaration.
            var httpClient = HttpClientProxyFactory.Create();

            httpClient.SetBearerToken(accessToken);
            // The trailing slash matters: relative request paths are resolved against the base,
            // and without it the last path segment would be replaced.
            httpClient.BaseAddress = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri + "/Purchase/");
            return httpClient;
        }

        private static string EscapeODataLiteral(string value)
        {
            // Doubles single quotes, the escape inside an OData string literal, so a'b becomes
            // a''b. A null value stays null and interpolates as an empty literal ''.
            return value?.Replace("'", "''");
        }


        /// <summary>
        /// Empty subtype used as the entity type for typed queries. The OData client matches the
        /// name PurchaseOrder against the service metadata, while results are handled as Order.
        /// </summary>
        internal class PurchaseOrder : Order { }

    }
}
