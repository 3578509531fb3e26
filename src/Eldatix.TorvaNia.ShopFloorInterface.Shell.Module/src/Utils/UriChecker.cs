/*
 * Checks whether a URI answers a GET with HTTP 200, using one lazily created proxy-aware
 * HttpClient with a 30-second timeout that all calls share. Any failure, such as a non-success
 * status, a timeout or a network error, is logged and reported as false.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Utils
{
    public static class UriChecker
    {
        private const int TimeoutInSeconds = 30;

        /// <summary>
        /// Lazy creates the client on first use and reuses it for every later check instead of
        /// building a client per call.
        /// </summary>
        private static readonly Lazy<HttpClient> HttpClientLazy = new Lazy<HttpClient>(() =>
        {
            var client = HttpClientProxyFactory.Create();
            client.Timeout = TimeSpan.FromSeconds(TimeoutInSeconds);
            return client;
        });

        private static HttpClient HttpClient => HttpClientLazy.Value;

        public static async Task<bool> IsUriAvailableAsync(string uri)
        {
            try
            {
                var result = await HttpClient.GetAsync(uri);
                // Non-2xx codes throw here and land in the catch. A 2xx code other than 200, e.g.
                // 204, returns false without being logged.
                result.EnsureSuccessStatusCode();
                return result.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception exception)
            {
                ShellEventSource.Log.CheckingOfTheUrlFailedWithError(uri, exception.ToString());

                return false;
            }
        }

    }
}
