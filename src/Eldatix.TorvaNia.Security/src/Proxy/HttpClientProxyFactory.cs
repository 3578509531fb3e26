using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Security.Proxy
{
    /// <summary>
    /// Creates HttpClients that go through the configured proxy, follow redirects themselves (so
    /// the Authorization header is kept) and retry transient failures.
    /// </summary>
    public static class HttpClientProxyFactory
    {
        /// <summary>
        /// A request carrying this property is sent once, without the retry policy.
        /// </summary>
        public const string IgnoreRetryPolicyPropertyName = "IgnoreRetryPolicy";

        /// <summary>
        /// A request carrying this property does not report its failures to telemetry.
        /// </summary>
        public const string SilentPropertyName = "Silent";

        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(100);

        public static readonly TimeSpan ExtendedTimeout = TimeSpan.FromMinutes(10);

        private const int MaxRetries = 3;

        private const int MaxAutomaticRedirections = 10;

        public static HttpClient Create()
        {
            var proxy = WebProxyFactory.Create();
            var handler = new RetryOnRedirectClientHandler();
            if (proxy != null)
            {
                handler.Proxy = proxy;
                handler.UseProxy = true;
            }

            return new HttpClient(new RetryPolicyHandler(handler)) { Timeout = DefaultTimeout };
        }

        private sealed class RetryPolicyHandler : DelegatingHandler
        {
            public RetryPolicyHandler(HttpMessageHandler innerHandler)
                : base(innerHandler)
            {
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var principal = Thread.CurrentPrincipal;
                principal.TryGetCustomerId(out var customerId);
                var user = principal?.Identity?.Name;

                if (request.Properties.ContainsKey(IgnoreRetryPolicyPropertyName))
                {
                    SecurityEventSource.Log.RetryPolicyIgnored(customerId, user, request.RequestUri?.ToString());
                    return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                }

                for (var attempt = 1; ; attempt++)
                {
                    HttpResponseMessage response = null;
                    try
                    {
                        response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                        if (attempt > MaxRetries || !IsTransient(response.StatusCode))
                        {
                            return response;
                        }
                    }
                    catch (HttpRequestException) when (attempt <= MaxRetries && !cancellationToken.IsCancellationRequested)
                    {
                    }

                    response?.Dispose();
                    var delay = 500 * attempt;
                    SecurityEventSource.Log.RetryingHttpRequest(customerId, user, request.RequestUri?.ToString(), attempt, delay);
                    await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
                }
            }

            private static bool IsTransient(HttpStatusCode statusCode)
            {
                return statusCode == HttpStatusCode.RequestTimeout
                       || statusCode == HttpStatusCode.BadGateway
                       || statusCode == HttpStatusCode.ServiceUnavailable
                       || statusCode == HttpStatusCode.GatewayTimeout;
            }
        }

        private sealed class RetryOnRedirectClientHandler : HttpClientHandler
        {
            public RetryOnRedirectClientHandler()
            {
                AllowAutoRedirect = false;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var originalRequestUri = request.RequestUri;
                HttpResponseMessage response;
                var redirects = 0;
                while (true)
                {
                    response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                    if (response.StatusCode >= HttpStatusCode.Moved && response.StatusCode <= HttpStatusCode.TemporaryRedirect
                        && response.Headers.Location != null && response.Headers.Location != originalRequestUri
                        && ++redirects < MaxAutomaticRedirections)
                    {
                        request.RequestUri = response.Headers.Location.IsAbsoluteUri ? response.Headers.Location : new Uri(request.RequestUri, response.Headers.Location);
                        continue;
                    }

                    return response;
                }
            }
        }
    }
}
