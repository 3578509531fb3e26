namespace Eldatix.TorvaNia.Stock.Administration.Client
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;
    using Configuration;
    using IdentityModel.Client;
    using Newtonsoft.Json;
    using Proxies;
    using Security.Proxy;

    /// <summary>
    /// Provides API for retrieving reporting stock location data via HTTP.
    /// </summary>
    internal sealed class StockLocationsClient : IStockLocationsClient
    {
        private readonly Lazy<HttpClient> _lazyHttpClient;

        private HttpClient HttpClient => _lazyHttpClient.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="StockLocationsClient"/> class.
        /// </summary>
        /// <param name="accessToken">The access token for authorizing HTTP requests.</param>
        public StockLocationsClient(string accessToken)
        {
            // The HTTP client is built on first use, so settings are read then rather than at
            // construction. The token is captured once and reused for every request.
            _lazyHttpClient = new Lazy<HttpClient>(() =>
            {
                var httpClient = HttpClientProxyFactory.Create();
                // Relative paths resolve against this base. The trailing slash keeps
                // "StockAdministration" in the final request URL.
                httpClient.BaseAddress = new Uri(ConnectivitySettings.Instance.AdministrationBaseUri + "/StockAdministration/");
                httpClient.SetBearerToken(accessToken);
                return httpClient;
            });
        }

        /// <summary>
        /// Gets reporting stock locations.
        /// </summary>
        /// <param name="stockNames">The stock names.</param>
        /// <param name="itemIds">The item ids.</param>
        /// <param name="itemNames">The item names.</param>
        /// <param name="deviceNames">The device names.</param>
        public async Task<IEnumerable<ReportingStockLocationsProxy>> Get(string[] stockNames = null, string[] itemIds = null, string[] itemNames = null, string[] deviceNames = null)
        {
            // Null filters are sent as empty arrays, so the body always carries all four lists.
            var request = new {
                ItemIds = itemIds ?? new string[0],
                ItemNames = itemNames ?? new string[0],
                DeviceNames = deviceNames ?? new string[0],
                StockNames = stockNames ?? new string[0],
            };
            var response = await HttpClient.PostAsync("StockLocationsReporting/GetReportingStockLocations", new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")).ConfigureAwait(false);
            // Any non-success status throws here before the body is read.
            response.EnsureSuccessStatusCode();
            // A literal "null" body deserializes to null, not to an empty sequence.
            return JsonConvert.DeserializeObject<ReportingStockLocationsProxy[]>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }
    }
}
