/*
 * Talks to the locker-service REST API to create delivery orders and turn each one into a delivery
 * and a pickup locker code, to list the codes still open on a device, and to tell whether a given
 * code has been used. Every call goes through the base class's ProcessApiRequestAsync with an
 * anonymous object giving the expected response shape, and is logged before and after through
 * ApexClientEventSource. Creating codes takes two calls in order: the order POST, then a PATCH
 * that places the new order number on the locker position. The position is carried in the order's
 * extCustomerPO, and code priority tells delivery codes from pickup codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

namespace Eldatix.TorvaNia.Integration.Apex.Client
{
    internal class ClickAndCollectApiClient : ApexApiClient, IClickAndCollectApiClient
    {
        /// <summary>
        /// These priorities also mark the kind of code: 1 is a delivery code and 2 a pickup code,
        /// and GetLockerCodeStatusAsync branches on them. DeliveryCodePriority is also the priority
        /// argument given to every ProcessApiRequestAsync call here.
        /// </summary>
        private const int DeliveryCodePriority = 1;
        private const int PickupCodePriority = 2;

        public ClickAndCollectApiClient(string clientId, string clientSecret)
            : base(clientId, clientSecret)
        {
        }

        public async Task<IReadOnlyCollection<LockerCode>> GenerateLockerCodesAsync(string siteId, string deviceSerialNumber, int position)
        {
            var responseTemplate = new { deliveryOrderNumber = string.Empty, deliveryCd = string.Empty, pickupCd = string.Empty };
            // customerId is the site id prefixed with "SIT", so siteId "42" becomes "SIT42".
            // extOrderNumber is the current UTC tick count as text. extCustomerPO stores the
            // position as decimal text, so position 3 becomes "3", which
            // GetAvailableLockerCodesAsync parses back.
            var requestModel = new
            {
                customerId = "SIT" + siteId,
                extOrderNumber = DateTimeOffset.UtcNow.Ticks.ToString(),
                orderDescription = $"TorvaNia integration order to obtain delivery & pickup codes for device: '{deviceSerialNumber}' and locker on position: '{position}'.",
                extCustomerPO = position.ToString(),
                deviceSn = deviceSerialNumber,
                lockerSize = "11x4"
            };
            var method = "delivery_order/orders";

            ApexClientEventSource.Log.CallingApiMethod($"POST: {method}", requestModel, Token);

            var data = await ProcessApiRequestAsync(() => ApiHttpClient.PostAsync(method, ModelToStringContent(requestModel)), responseTemplate, DeliveryCodePriority);

            ApexClientEventSource.Log.GettingResponse(method, data);

            // The reservation needs the order number, so it can only follow the POST. If it
            // throws, the order already exists but no codes are returned.
            await ReserveLockerForOrderAsync(deviceSerialNumber, data.deliveryOrderNumber, position);

            // Both codes share the order id and position, and only Priority tells them apart.
            return new[]
            {
                new LockerCode { OrderId = data.deliveryOrderNumber, Code = data.deliveryCd, Position = position, Priority = DeliveryCodePriority},
                new LockerCode { OrderId = data.deliveryOrderNumber, Code = data.pickupCd, Position = position, Priority = PickupCodePriority}
            };
        }

        /// <summary>
        /// Assigns the locker position to the order by sending a PATCH to the device's pog resource
        /// with a placement of type deliveryOrderNum.
        /// </summary>
        private async Task ReserveLockerForOrderAsync(string deviceSerialNumber, string orderId, int position)
        {
            var responseTemplate = new { error = new[] { new { errorMessage = string.Empty } } };
            var requestModel = new { positions = new[] { new { position = position, placementType = "deliveryOrderNum", placementId = orderId } } };
            var method = $"devices/{deviceSerialNumber}/pog";

            ApexClientEventSource.Log.CallingApiMethod($"PATCH: {method}", requestModel, Token);

            var response = await ProcessApiRequestAsync(() =>
            {
                // The request message is built inside the lambda, so each time
                // ProcessApiRequestAsync invokes it a new message is created.
                var httpMethod = new HttpMethod("PATCH");

                var request = new HttpRequestMessage(httpMethod, method)
                {
                    Content = ModelToStringContent(requestModel)
                };

                return ApiHttpClient.SendAsync(request);
            }, responseTemplate, DeliveryCodePriority);

            ApexClientEventSource.Log.GettingResponse(method, response);

            // A null response counts as success. Only a non-empty error array fails, and the
            // exception carries just the first error's message.
            if (response != null)
            {
                if (response.error?.Any() == true)
                {
                    throw new ApexApiException(response.error.First().errorMessage);
                }
            }
        }

        /// <summary>
        /// Builds the device's open codes from two queries, each limited to 999 orders. CREATED
        /// orders yield both codes, while DELIVERED orders yield only the pickup code, which
        /// matches GetLockerCodeStatusAsync treating a delivery code as used once its order is
        /// delivered. OrderStatus values are interpolated by name, so the query string contains,
        /// for example, orderStatus=CREATED.
        /// </summary>
        public async Task<IReadOnlyCollection<LockerCode>> GetAvailableLockerCodesAsync(string deviceSerialNumber)
        {
            var responseTemplate = new { orders = new[] { new { deliveryOrderNumber = string.Empty, extCustomerPO = string.Empty, deliveryCd = string.Empty, pickupCd = string.Empty } } };

            // GET: delivery_order/orders?deviceSn={deviceSerialNumber}&orderStatus=CREATED
            var method1 = $"delivery_order/orders?deviceSn={deviceSerialNumber}&orderStatus={OrderStatus.CREATED}&limit=999";
            ApexClientEventSource.Log.CallingApiMethod($"GET: {method1}", null, Token);

            var orders = await ProcessApiRequestAsync(() => ApiHttpClient.GetAsync(method1), responseTemplate, DeliveryCodePriority);

            ApexClientEventSource.Log.GettingResponse(method1, orders);

            var method2 = $"delivery_order/orders?deviceSn={deviceSerialNumber}&orderStatus={OrderStatus.DELIVERED}&limit=999";
            ApexClientEventSource.Log.CallingApiMethod($"GET: {method2}", null, Token);

            var orders2 = await ProcessApiRequestAsync(() => ApiHttpClient.GetAsync(method2), responseTemplate, DeliveryCodePriority);

            ApexClientEventSource.Log.GettingResponse(method2, orders2);

            // extCustomeRPO - position
            var result = (orders?.orders.SelectMany(order =>
                {
                    // An empty PO means the order was not created by GenerateLockerCodesAsync. A
                    // non-numeric PO is skipped the same way.
                    int position;
                    // A PO of "3" gives position 3. A PO such as "A1" fails to parse, so the order
                    // is logged and contributes no codes.
                    if (!int.TryParse(order.extCustomerPO, out position))
                    {
                        // order that was ordered outside of TorvaNia - do not add to locker codes
                        ApexClientEventSource.Log.FoundOrderOutsideOfTorvaNia(order.deliveryOrderNumber);

                        return new LockerCode[0];
                    }
                    return new[]
                    {
                        new LockerCode { OrderId = order.deliveryOrderNumber, Code = order.deliveryCd, Position = position, Priority = DeliveryCodePriority},
                        new LockerCode { OrderId = order.deliveryOrderNumber, Code = order.pickupCd, Position = position, Priority = PickupCodePriority}
                    };
                }) ?? Enumerable.Empty<LockerCode>())
                 .Concat(orders2?.orders.SelectMany(order =>
                 {
                     int position;
                     // Same position parsing as for the CREATED orders, but a DELIVERED order
                     // contributes only its pickup code.
                     if (!int.TryParse(order.extCustomerPO, out position))
                     {
                         // order that was ordered outside of TorvaNia - do not add to locker codes
                         ApexClientEventSource.Log.FoundOrderOutsideOfTorvaNia(order.deliveryOrderNumber);

                         return new LockerCode[0];
                     }
                     return new[]
                     {
                        new LockerCode { OrderId = order.deliveryOrderNumber, Code = order.pickupCd, Position = position, Priority = PickupCodePriority}
                     };
                 }) ?? Enumerable.Empty<LockerCode>())
            .ToArray();

            // The CREATED orders' codes come first, followed by the DELIVERED orders' pickup
            // codes. A null response from either query adds nothing.
            return result;
        }

        /// <summary>
        /// Fetches the order's current status and maps it by code kind. A delivery code is unused
        /// while the order is CREATED or DELIVERING, and a pickup code is also unused while it is
        /// DELIVERED. For example, on a DELIVERED order the pickup code is Unused but the delivery
        /// code is Used. Any other status, or a priority other than 1 or 2, gives Used.
        /// </summary>
        public async Task<LockerCodeStatus> GetLockerCodeStatusAsync(LockerCode lockerCode)
        {
            var method = $"delivery_order/orders/{lockerCode.OrderId}";
            ApexClientEventSource.Log.CallingApiMethod($"GET: {method}", null, Token);

            var response = await ProcessApiRequestAsync(() => ApiHttpClient.GetAsync(method), new { statusCd = string.Empty }, DeliveryCodePriority);

            ApexClientEventSource.Log.GettingResponse(method, response);

            if (lockerCode.Priority == DeliveryCodePriority)
            {
                if (response.statusCd == OrderStatus.CREATED.ToString() || response.statusCd == OrderStatus.DELIVERING.ToString())
                {
                    return LockerCodeStatus.Unused;
                }
            }
            if (lockerCode.Priority == PickupCodePriority)
            {
                if (response.statusCd == OrderStatus.CREATED.ToString() || response.statusCd == OrderStatus.DELIVERING.ToString() || response.statusCd == OrderStatus.DELIVERED.ToString())
                {
                    return LockerCodeStatus.Unused;
                }
            }
            return LockerCodeStatus.Used;
        }

        /// <summary>
        /// Member names must match the API's status strings exactly, because they are compared
        /// through ToString and interpolated into query strings.
        /// </summary>
        private enum OrderStatus
        {
            CREATED, DELIVERING, DELIVERED, PICKEDUP, CANCELLED, LOCKEDDOWN, RECLAIMED
        }
    }
}
