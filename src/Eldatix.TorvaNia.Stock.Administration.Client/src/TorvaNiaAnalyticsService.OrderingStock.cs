/*
 * Fetches ordering settings and assignments from the stock administration service, with one POST
 * endpoint per method. Each method calls GetHttpClient, which obtains an admin-portal access token
 * and builds a new client with bearer and Accept headers. The method then posts a JSON body of
 * filter lists to an absolute URL built from the configured administration base URI, and disposes
 * the client when the call ends. A non-success status throws; otherwise the reply's value array is
 * deserialized into the method's proxy type. No state is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock.Administration.Client.Proxies;

namespace Eldatix.TorvaNia.Stock.Administration.Client
{
    /// <summary>
    /// Implementation of TorvaNia's Ordering Stocks related methods.
    /// </summary>
    internal sealed class OrderingStockClient : IOrderingStockClient
    {
        /// <summary>
        /// Gets Ordering Device Setting Information
        /// </summary>
        /// <param name="stocks">List of the Stocks</param>
        /// <param name="devices">List of the Devices</param>
        /// <returns>OrderingDeviceInfoProxy list as Task</returns>
        public async Task<IEnumerable<OrderingDeviceInfoProxy>> GetOrderingDevicesInfoAsync(IEnumerable<string> stocks, IEnumerable<string> devices)
        {
            // Nothing is cached: every call fetches a token and builds a client, and the using
            // block disposes the client once the reply has been read.
            using (var httpClient = GetHttpClient())
            {
                // ToArray runs the caller's sequences once, while the null-conditional keeps a
                // null list null, which Newtonsoft writes as JSON null. For example, stocks null
                // with devices ["D1"] posts {"stocks":null,"devices":["D1"]}.
                var requestBody = new
                {
                    stocks = stocks?.ToArray(),
                    devices = devices?.ToArray()
                };
                // The client has no BaseAddress, so the full URL is composed here from
                // ConnectivitySettings on each call.
                var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/Devices/OrderingInfo",
                                                           new StringContent(JsonConvert.SerializeObject(requestBody),
                                                           Encoding.UTF8, "application/json"));
                // Any non-2xx status raises HttpRequestException here, before the body is read, so
                // callers never see a partial result.
                response.EnsureSuccessStatusCode();
                // The reply is an envelope like {"value":[...]}. The anonymous template only gives
                // Newtonsoft the shape, and its single placeholder element is not part of the
                // result. If the reply lacks value, null is returned rather than an empty list.
                return JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { value = new[] { new OrderingDeviceInfoProxy() } })
                    .value;
            }
        }

        /// <summary>
        /// Gets Ordering Item Setting Information
        /// </summary>
        /// <param name="vendors">List of the vendors</param>
        /// <param name="serviceVendors">List of the service vendors</param>
        /// <returns>OrderingItemInfoProxy list as Task</returns>
        public async Task<IEnumerable<OrderingItemInfoProxy>> GetOrderingItemsInfoAsync(IEnumerable<string> vendors, IEnumerable<string> serviceVendors)
        {
            using (var httpClient = GetHttpClient())
            {
                // Same null handling as the device query: null lists are posted as JSON null, and
                // the others are copied to arrays.
                var requestBody = new
                {
                    vendors = vendors?.ToArray(),
                    serviceVendors = serviceVendors?.ToArray()
                };
                var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/Items/OrderingInfo",
                                                           new StringContent(JsonConvert.SerializeObject(requestBody),
                                                           Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                // Unwraps the envelope's value array into OrderingItemInfoProxy objects, with the
                // same null result when value is absent.
                return JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { value = new[] { new OrderingItemInfoProxy() } })
                    .value;
            }
        }

        /// <summary>
        /// Gets Ordering Serialized Instance Setting Information
        /// </summary>
        /// <param name="vendors">List of the vendors</param>
        /// <param name="serviceVendors">List of the service vendors</param>
        /// <returns>OrderingSerializedInstanceProxy list as Task</returns>
        public async Task<IEnumerable<OrderingSerializedInstanceProxy>> GetOrderingSerializedInstancesAsync(IEnumerable<string> vendors, IEnumerable<string> serviceVendors)
        {
            using (var httpClient = GetHttpClient())
            {
                // The body has the same vendors/serviceVendors shape as the item query; only the
                // endpoint and the result type differ.
                var requestBody = new
                {
                    vendors = vendors?.ToArray(),
                    serviceVendors = serviceVendors?.ToArray()
                };
                var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/SerializedItems/OrderingSerializedInstances",
                                                           new StringContent(JsonConvert.SerializeObject(requestBody),
                                                           Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { value = new[] { new OrderingSerializedInstanceProxy() } })
                    .value;
            }
        }

        /// <summary>
        /// Gets Ordering Device Assignments for given primary key parameters.
        /// </summary>
        /// <param name="stocks">List of stocks</param>
        /// <param name="devices">List of the device</param>
        /// <param name="vendors">List of the vendors</param>
        /// <param name="serviceVendors">List of the service vendors</param>
        /// <returns>OrderingDeviceAssignmentProxy list as Task</returns>
        public async Task<IEnumerable<OrderingDeviceAssignmentProxy>> GetOrderingDeviceAssignmentsAsync(IEnumerable<string> stocks, IEnumerable<string> devices, IEnumerable<string> vendors, IEnumerable<string> serviceVendors)
        {
            using (var httpClient = GetHttpClient())
            {
                // Unlike the other methods, this one passes the sequences through unconverted.
                // Newtonsoft enumerates each one while serializing, so lazy sequences run at that
                // point, and null ones are written as JSON null.
                var requestBody = new
                {
                    stocks,
                    vendors,
                    serviceVendors,
                    devices
                };
                var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/ItemQuantityPreferences/OrderingAssignments",
                            new StringContent(JsonConvert.SerializeObject(requestBody), Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { value = new[] { new OrderingDeviceAssignmentProxy() } })
                    .value;
            }
        }

        /// <summary>
        /// Gets Ordering Assignment for given primary key parameters.
        /// </summary>
        /// <param name="stocks">List of stocks</param>
        /// <param name="vendors">List of the vendors</param>
        /// <param name="devices">List of the devices</param>
        /// <returns>OrderingLocationAssignmentProxy list as Task</returns>
        public async Task<IEnumerable<OrderingLocationAssignmentProxy>> GetOrderingLocationAssignmentsAsync(IEnumerable<string> stocks, IEnumerable<string> vendors, IEnumerable<string> devices)
        {
            using (var httpClient = GetHttpClient())
            {
                // Null lists are replaced by empty sequences, so this body never contains null;
                // with only stocks given, it posts {"stocks":["S1"],"vendors":[],"devices":[]}.
                var requestBody = new
                {
                    stocks = stocks ?? Enumerable.Empty<string>(),
                    vendors = vendors ?? Enumerable.Empty<string>(),
                    devices = devices ?? Enumerable.Empty<string>(),
                };
                var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/ItemQuantitySettings/OrderingAssignments",
                            new StringContent(JsonConvert.SerializeObject(requestBody), Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { value = new[] { new OrderingLocationAssignmentProxy() } })
                    .value;
            }
        }

        /// <summary>
        /// Gets Ordering Assignment for given primary key parameters.
        /// </summary>
        /// <param name="stocks">List of stocks</param>
        /// <param name="vendors">List of the vendors</param>
        /// <param name="devices">List of the devices</param>
        /// <returns>OrderingLocationAssignmentProxy list as Task</returns>
        public async Task<IEnumerable<OrderingLocationAssignmentProxy>> GetOrderingLocationAssignmentForServiceAsync(IEnumerable<string> stocks, IEnumerable<string> vendors, IEnumerable<string> devices)
        {
            using (var httpClient = GetHttpClient())
            {
                var requestBody = new
                {
                    stocks = stocks ?? Enumerable.Empty<string>(),
                    vendors = vendors ?? Enumerable.Empty<string>(),
                    devices = devices ?? Enumerable.Empty<string>(),
                };
                // Posts the same body as GetOrderingLocationAssignmentsAsync to a different
                // endpoint and deserializes the reply into the same proxy type.
                var response = await httpClient.PostAsync($"{ConnectivitySettings.Instance.AdministrationBaseUri}/StockAdministration/ItemQuantitySettings/GetItemLocationAssignmentForService",
                            new StringContent(JsonConvert.SerializeObject(requestBody), Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeAnonymousType(await response.Content.ReadAsStringAsync(), new { value = new[] { new OrderingLocationAssignmentProxy() } })
                    .value;
            }
        }

        private static HttpClient GetHttpClient()
        {
            // .Result waits synchronously for the token task; if that task fails, the exception
            // arrives wrapped in an AggregateException before any client is created. The two
            // string arguments are passed to the provider unchanged.
            var accessToken = TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").Result;
            var httpClient = HttpClientProxyFactory.Create();
            // The token is set as a default header, so it applies to every request sent through
            // this client instance.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Accept is added without header validation. odata.metadata=none asks an OData service
            // to leave metadata annotations out of the payload, so the reply carries just the
            // value array the methods unwrap.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json;odata.metadata=none");
            return httpClient;
        }
    }
}
