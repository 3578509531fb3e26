/*
 * Sends bearer-authorized GET, POST and DELETE requests to the synchronization API, relative to
 * the base URI from ISynchronizationUri. Each call first fetches an access token from the
 * admin-portal token provider for "synchronization_client" and "synchronization_api", attaches it
 * to the request and sends it on one HttpClient held by the instance. A non-success status is
 * logged with the response body and then returned like any other response, not thrown. Callers
 * must therefore check IsSuccessStatusCode and dispose the response themselves.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Crosscutting;

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows
{
    internal class SynchronizationHttpClient : ISynchronizationHttpClient
    {
        /// <summary>
        /// BaseAddress and Timeout are set once in the constructor. HttpClient rejects changes to
        /// them after its first request, so they cannot be adjusted per call.
        /// </summary>
        private readonly HttpClient _client;

        public SynchronizationHttpClient(ISynchronizationUri uri)
        {
            _client = HttpClientProxyFactory.Create();
            _client.BaseAddress = uri.BaseUri;
            // The timeout applies to each SendAsync. When it is exceeded, the call throws
            // TaskCanceledException instead of returning a response.
            _client.Timeout = HttpClientProxyFactory.ExtendedTimeout;
        }

        public async Task<HttpResponseMessage> GetAuthorizedAsync(string requestUri, CancellationToken cancellationToken)
        {
            // A token is requested on every call before anything is sent. If the token provider
            // throws or the token is cancelled, no HTTP request is made.
            var accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("synchronization_client", "synchronization_api", cancellationToken).ConfigureAwait(false);

            // Only the request is disposed by this using block. The response outlives it and is
            // handed to the caller.
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri))
            {
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                var responseMessage = await _client.SendAsync(requestMessage, cancellationToken).ConfigureAwait(false);

                // SendAsync buffers the whole response body by default, so reading it here for the
                // log still leaves it readable by the caller.
                if (!responseMessage.IsSuccessStatusCode)
                    StockEventSource.DailyUseInstanceLog.Info($@"{Thread.CurrentPrincipal.GetCustomerId()}: GET request to {requestUri} failed with: {await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false)}");

                return responseMessage;
            }
        }

        public async Task<HttpResponseMessage> PostAuthorizedAsync(string requestUri, HttpContent content, CancellationToken cancellationToken)
        {
            var accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("synchronization_client", "synchronization_api", cancellationToken).ConfigureAwait(false);

            // The request takes the caller's content, and disposing the request also disposes that
            // content. The same HttpContent cannot be reused after this call.
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, requestUri) { Content = content })
            {
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                var responseMessage = await _client.SendAsync(requestMessage, cancellationToken).ConfigureAwait(false);

                if (!responseMessage.IsSuccessStatusCode)
                    StockEventSource.DailyUseInstanceLog.Info($@"{Thread.CurrentPrincipal.GetCustomerId()}: POST request to {requestUri} failed with: {await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false)}");

                return responseMessage;
            }
        }

        /// <summary>
        /// The DELETE variant follows the same token, send and log sequence as GET, with no body.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteAuthorizedAsync(string requestUri, CancellationToken cancellationToken)
        {
            var accessToken = await TokenProviderFactory.AdminPortalInstance.GetAccessTokenAsync("synchronization_client", "synchronization_api", cancellationToken).ConfigureAwait(false);

            using (var requestMessage = new HttpRequestMessage(HttpMethod.Delete, requestUri))
            {
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                var responseMessage = await _client.SendAsync(requestMessage, cancellationToken).ConfigureAwait(false);

                if (!responseMessage.IsSuccessStatusCode)
                    StockEventSource.DailyUseInstanceLog.Info(
                        $@"{Thread.CurrentPrincipal.GetCustomerId()}: DELETE request to {requestUri} failed with: {
                                await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false)
                            }");

                return responseMessage;
            }
        }
    }
}
