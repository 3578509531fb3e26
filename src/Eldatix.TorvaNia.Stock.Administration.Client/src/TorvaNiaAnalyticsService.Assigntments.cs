/*
 * Queries the stock administration service for item assignment reports. The constructor only
 * captures the access token. The first GetAsync call builds one HttpClient with the base address
 * and bearer token, and later calls on the same instance reuse it. Requests are JSON POSTs, and
 * the reply is read as a bare JSON array.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IdentityModel.Client;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock.Administration.Client.Proxies;

namespace Eldatix.TorvaNia.Stock.Administration.Client
{
    internal sealed class AssignmentsClient : IAssignmentsClient
    {
        private readonly Lazy<HttpClient> _lazyHttpClient;

        private HttpClient HttpClient => _lazyHttpClient.Value;

        internal AssignmentsClient(string accessToken)
        {
            _lazyHttpClient = new Lazy<HttpClient>(() =>
            {
                var httpClient = HttpClientProxyFactory.Create();
                // The trailing slash matters: relative request paths are resolved against it, and
                // without it the last segment would be replaced instead of extended.
                httpClient.BaseAddress = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri + "/StockAdministration/");
                httpClient.SetBearerToken(accessToken);
                return httpClient;
            });
        }

        public async Task<IEnumerable<ReportingItemAssignmentsProxy>> GetAsync(string[] itemIds = null, string[] deviceIds = null)
        {
            // Null filters become empty arrays, so the body never sends null; GetAsync() with no
            // arguments posts {"itemIds":[],"deviceIds":[]}.
            var requestBody = new
            {
                itemIds = itemIds ?? new string[0],
                deviceIds = deviceIds ?? new string[0],
            };
            var result = await HttpClient.PostAsync("ItemLocationAssignmentsReporting/GetReportingItemAssignments", new StringContent(JsonConvert.SerializeObject(requestBody), Encoding.UTF8, "application/json"))
                .ConfigureAwait(false);
            result.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<ReportingItemAssignmentsProxy[]>(await result.Content.ReadAsStringAsync().ConfigureAwait(false));
        }
    }
}
