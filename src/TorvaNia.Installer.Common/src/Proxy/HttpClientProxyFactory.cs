/*
 * Builds HttpClient instances whose handler follows HTTP redirects itself, optionally through a
 * proxy. Both Create overloads get their handler from a matching CreateHttpClientHandler. That
 * method goes through WebProxyFactory when proxy details are present and otherwise keeps the
 * handler's default proxy behaviour. ProxyUri turns a separate host and port into the URI string
 * that WebProxyFactory expects.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TorvaNia.Installer.Common.Proxy
{
    public static class HttpClientProxyFactory
    {
        public static HttpClient Create(ProxySettings proxySettings)
        {
            var handler = CreateHttpClientHandler(proxySettings);
            return new HttpClient(handler);
        }

        public static HttpClient Create(string proxyUri, string proxyUserName, string proxyPassword)
        {
            var handler = CreateHttpClientHandler(proxyUri, proxyUserName, proxyPassword);
            return new HttpClient(handler);
        }

        public static string ProxyUri(string host, string port)
        {
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(port))
            {
                return null;
            }

            return host.ToLower().StartsWith("http") ? $"{host}:{port}" : $"http://{host}:{port}";
        }

        // https://stackoverflow.com/questions/9260842/httpclient-how-to-handle-redirects
        private class RetryOnRedirectClientHandler : HttpClientHandler
        {
            public RetryOnRedirectClientHandler()
            {
                // HttpClient automatic redirect is enabled by default which causes lose of 'Authorization' header within redirect request
                // To Resolve issue set automatic redirect off and handle manually
                AllowAutoRedirect = false;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var originalRequestUri = request.RequestUri;
                HttpResponseMessage response;
                var redirectCount = 0;
                while (true)
                {
                    response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                    if (response is { StatusCode: >= HttpStatusCode.Moved and <= HttpStatusCode.TemporaryRedirect } &&
                        response?.Headers?.Location != null && response?.Headers.Location != originalRequestUri)
                    {
                        // Once the count reaches MaxAutomaticRedirections, the redirect response
                        // itself is returned to the caller without being followed.
                        if (++redirectCount >= MaxAutomaticRedirections)
                        {
                            break;
                        }

                        request.RequestUri = response.Headers.Location.IsAbsoluteUri ? response.Headers.Location : new Uri(request.RequestUri, response.Headers.Location);
                        continue;
                    }

                    break;
                }

                return response;
            }
        }

        private static HttpClientHandler CreateHttpClientHandler(ProxySettings proxySettings)
        {
            if (proxySettings == null)
            {
                return new RetryOnRedirectClientHandler();
            }

            // If the settings have an empty host or port, ProxyUri returns null, so
            // WebProxyFactory uses the system proxy instead of going without a proxy.
            return new RetryOnRedirectClientHandler
            {
                UseProxy = true,
                Proxy = WebProxyFactory.Create(ProxyUri(proxySettings.Host, proxySettings.Port), proxySettings.UserName, proxySettings.Password)
            };
        }

        private static HttpClientHandler CreateHttpClientHandler(string proxyUri, string proxyUserName, string proxyPassword)
        {
            if (string.IsNullOrEmpty(proxyUri))
            {
                return new RetryOnRedirectClientHandler();
            }

            return new RetryOnRedirectClientHandler
            {
                UseProxy = true,
                Proxy = WebProxyFactory.Create(proxyUri, proxyUserName, proxyPassword),
            };
        }
    }
}
