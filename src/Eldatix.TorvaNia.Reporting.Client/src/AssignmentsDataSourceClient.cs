/*
 * Fetches assignment report rows by POSTing a JSON query of filters and columns to the
 * administration service's assignment-data endpoint, and returns each row as a dynamic
 * ExpandoObject. Both public methods only build an anonymous parameter object and pass it to the
 * private GetAsync. That method serializes the object, sends it through one shared HttpClient and
 * deserializes the reply. The client is built with a bearer token on the first request, and
 * Dispose releases it only if it was ever built.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Reporting.Client.Proxies;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;

namespace Eldatix.TorvaNia.Reporting.Client
{
    interface IAssignmentsDataSourceClient
    {
        /// <summary>
        /// Get assignments data source
        /// </summary>
        Task<IEnumerable<ExpandoObject>> GetAsync();

        /// <summary>
        /// Gets critical items assignments data
        /// </summary>
        /// <param name="releasedOutgoingOnly">Include only released and outgoing items</param>
        /// <param name="itemIds">Item Ids to filter, null returns all of them</param>
        /// <param name="deviceIds">Device Ids to filter, null returns all of them</param>
        Task<IEnumerable<ExpandoObject>> GetCriticalItemsAsync(bool releasedOutgoingOnly, string[] itemIds = null, string[] deviceIds = null);
    }

    sealed class AssignmentsDataSourceClient: IDisposable, IAssignmentsDataSourceClient
    {
        private const string Endpoint = "/Reporting/reports/AssignmentData/GetData";
        /// <summary>
        /// Thread-safe lazy value: the factory runs once even if first calls race, and every later
        /// request reuses the same client and token.
        /// </summary>
        private readonly Lazy<HttpClient> _lazyClient;

        private HttpClient HttpClient => _lazyClient.Value;

        public AssignmentsDataSourceClient(string accessToken)
        {
            _lazyClient = new Lazy<HttpClient>(() => CreateHttpClient(accessToken), true);
        }

        public Task<IEnumerable<ExpandoObject>> GetAsync()
        {
            // An empty anonymous object serializes to {}, so the service receives no filters and
            // no column list.
            var parameters = new
            {
            };
            return GetAsync(parameters);
        }

        public Task<IEnumerable<ExpandoObject>> GetCriticalItemsAsync(
            bool releasedOutgoingOnly, 
            string[] itemIds = null, 
            string[] deviceIds = null)
        {
            // Each filter maps a report column path to a list of key/value objects. The
            // stock-status Critical filter is always sent. The optional filters below are added to
            // the same dictionary, each under a distinct key.
            var parameters = new
            {
                filters = new Dictionary<string, IEnumerable<object>>
                {
                    { "TranslatedItemStockStatus.Value", new object[] 
                        { 
                            JObject.FromObject(new{ key = "Critical", value = "Critical" }) 
                        } 
                    }
                },
                columns = new[] { "ItemId", "DeviceId", "Device", "Qty", "CriticalQty" }
            };
            if (releasedOutgoingOnly)
            {
                parameters.filters.Add("TranslatedItemStatus.Value", new object[]
                    {
                        JObject.FromObject(new{ key = "Released", value = "Released" }),
                        JObject.FromObject(new{ key = "Outgoing", value = "Outgoing" }),
                    }
                );
            }
            // An empty array is treated like null, so it adds no ItemId filter and all items come
            // back rather than none.
            if (itemIds != null && itemIds.Any())
            {
                parameters.filters.Add("ItemId", itemIds.Select(itemId => JObject.FromObject(new
                {
                    key = itemId, value = itemId
                })).ToArray());
            }
            // Same rule as for itemIds: a null or empty deviceIds array leaves devices unfiltered.
            if (deviceIds != null && deviceIds.Any())
            {
                parameters.filters.Add("DeviceId", deviceIds.Select(deviceId => JObject.FromObject(new
                {
                    key = deviceId, value = deviceId
                })).ToArray());
            }
            return GetAsync(parameters);
        }


        private async Task<IEnumerable<ExpandoObject>> GetAsync(object parameter)
        {
            var content = new StringContent(JsonConvert.SerializeObject(parameter), System.Text.Encoding.UTF8, "application/json");
            var message = new HttpRequestMessage(HttpMethod.Post, ConnectivitySettings.Instance.AdministrationBaseUri + Endpoint) { Content = content };

            // When GetLocale returns null, the request asks for en-US.
            message.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(Thread.CurrentPrincipal.GetLocale() ?? "en-US"));
            var response = await HttpClient.SendAsync(message);
            
            // A non-success status throws HttpRequestException before the body is read.
            response.EnsureSuccessStatusCode();
            // The body is expected to be a JSON array; each element becomes an ExpandoObject whose
            // properties are the returned columns.
            return JsonConvert.DeserializeObject<IEnumerable<ExpandoObject>>(await response.Content.ReadAsStringAsync());
        }

        private static HttpClient CreateHttpClient(string accessToken)
        {
            var client = HttpClientProxyFactory.Create();
            // With no token supplied, one is fetched by blocking on the async provider call.
            // Because of the Lazy, this happens at most once per instance.
            var token = accessToken ?? TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("tasks_client", "admin_portal_api").Result;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            return client;
        }

        public void Dispose()
        {
            // Checking IsValueCreated keeps Dispose from creating the client, and so fetching a
            // token, only to dispose it.
            if (_lazyClient.IsValueCreated)
            {
                HttpClient?.Dispose();
            }
        }
    }
}
