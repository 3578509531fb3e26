/*
 * Caches one configured HttpClient per client id and secret pair, each pointed at the Apex base
 * URI and asking for JSON responses.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security.Proxy;

namespace Eldatix.TorvaNia.Integration.Apex.Client {
    internal sealed class ApexHttpClientPool {
        private readonly ConcurrentDictionary<Tuple<string, string>, HttpClient> _httpClientPool = new ConcurrentDictionary<Tuple<string, string>, HttpClient>();

        /// <summary>
        /// The key is the pair itself, so a different secret for the same id gets a separate
        /// client. GetOrAdd may run CreateClient more than once under a race, but only one result
        /// is stored.
        /// </summary>
        public HttpClient Get(string clientId, string secret) => _httpClientPool.GetOrAdd(Tuple.Create(clientId, secret), key => CreateClient());

        private static HttpClient CreateClient() {
            var httpClient = HttpClientProxyFactory.Create();
            httpClient.BaseAddress = new Uri(ConnectivitySettings.Instance.ApexAPIBaseUri);
            // Sends "Connection: close", so each request uses a new connection rather than reusing
            // a pooled one.
            httpClient.DefaultRequestHeaders.ConnectionClose = true;
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }
    }
}
