/*
 * Calls the TorvaNia integration endpoints that register, unregister, promote and demote storage
 * devices, using a bearer token. The HttpClient is built lazily on first use, so token retrieval
 * and client creation happen only when a method is first called. Each method posts with an empty
 * body and throws through EnsureSuccessStatusCode on a non-success status.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;

namespace Eldatix.TorvaNia.Integration.Apex.Client {
    internal sealed class ApexIntegrationClient : IApexIntegrationClient, IDisposable {
        private readonly Lazy<HttpClient> _httpClientLazy;

        private HttpClient HttpClient => _httpClientLazy.Value;

        /// <summary>
        /// If the token is null or empty, the first request blocks on .Result to get an admin
        /// portal token for "integration_client" with scope "integration_api". The lazy value then
        /// caches that token for the client's lifetime.
        /// </summary>
        public ApexIntegrationClient(string token) => _httpClientLazy = new Lazy<HttpClient>(() => {
            if (string.IsNullOrEmpty(token)) {
                token = TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("integration_client", "integration_api").Result;
            }

            var retVal = HttpClientProxyFactory.Create();
            retVal.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            retVal.BaseAddress = new Uri(ConnectivitySettings.Instance.BaseUri + "/Integration/Apex/");

            return retVal;
        });

        public async Task RegisterDeviceAsync(string storageDeviceId, string serialNumber) => (await HttpClient.PostAsync($"TrajectoryWatcher/RegisterDevice/?storageDeviceId={storageDeviceId}&serialNumber={serialNumber}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        public async Task UnregisterDeviceAsync(string storageDeviceId) => (await HttpClient.PostAsync($"TrajectoryWatcher/UnregisterDevice/?storageDeviceId={storageDeviceId}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        /// <summary>
        /// The timeout goes into the query as TimeSpan.ToString, so 30 seconds is sent as
        /// "00:00:30".
        /// </summary>
        public async Task PromoteDeviceAsync(string storageDeviceId, TimeSpan timeout) => (await HttpClient.PostAsync($"TrajectoryWatcher/PromoteDevice/?storageDeviceId={storageDeviceId}&timeout={timeout}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();
        public async Task DemoteDeviceAsync(string storageDeviceId) => (await HttpClient.PostAsync($"TrajectoryWatcher/DemoteDevice/?storageDeviceId={storageDeviceId}", null).ConfigureAwait(false)).EnsureSuccessStatusCode();

        /// <summary>
        /// Disposes the HttpClient only if it was created, which avoids fetching a token just to
        /// dispose.
        /// </summary>
        public void Dispose() {
            if (_httpClientLazy.IsValueCreated) {
                HttpClient.Dispose();
            }
        }
    }
}
