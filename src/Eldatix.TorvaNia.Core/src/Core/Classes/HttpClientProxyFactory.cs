/*
 * Builds HttpClientHandler instances that follow redirects themselves and can go through a proxy
 * read from FrontEndApplicationConfiguration. The public CreateHttpClientHandler parses the
 * configured port and passes the settings to the private overload. That overload adds a proxy only
 * when both a host and a non-zero port are present.
 */
using System.Net;
using Eldatix.TorvaNia.Azure.Extensions;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Core.Classes;

/// <summary>Defines a proxy factory for creating <see cref="HttpClientHandler" /> instances.</summary>
public static class HttpClientProxyFactory
{
    /// <summary>
    /// Built-in redirect handling is switched off, so SendAsync re-sends the same request message
    /// to each Location itself.
    /// </summary>
    private sealed class RetryOnRedirectClientHandler : HttpClientHandler
    {
        public RetryOnRedirectClientHandler()
        {
            AllowAutoRedirect = false;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var requestUri = request.RequestUri;
            HttpResponseMessage response;
            int redirects = 0;

            // Each pass sends the request. A status from 301 through 307 with a usable Location
            // retargets the request and loops, and anything else ends the loop. With
            // MaxAutomaticRedirections at 50, at most 50 sends occur, and the last response may
            // itself still be a redirect.
            do
            {
                response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                if (response?.StatusCode >= HttpStatusCode.Moved && response?.StatusCode <= HttpStatusCode.TemporaryRedirect)
                {
                    // Location is compared with the first URI only; a relative Location is
                    // resolved against the current request URI.
                    if (response?.Headers?.Location is not null && response?.Headers.Location != requestUri)
                    {
                        request.RequestUri = response.Headers.Location.IsAbsoluteUri
                            ? response.Headers.Location
                            : new Uri(request.RequestUri, response.Headers.Location);

                        continue;
                    }
                }

                break;
            } while (++redirects < MaxAutomaticRedirections);

            return response;
        }
    }

    /// <summary>Creates a new <see cref="HttpClientHandler" /> from <see cref="FrontEndApplicationConfiguration" />.</summary>
    /// <returns>The <see cref="HttpClientHandler" />.</returns>
    public static HttpClientHandler CreateHttpClientHandler()
    {
        var app = FrontEndApplicationConfiguration.Instance;

        // A missing or unparsable port leaves proxyPort at 0, which the overload treats as no
        // proxy.
        _ = int.TryParse(app.ProxyPort, out var proxyPort);

        return CreateHttpClientHandler(app.ProxyHost, proxyPort, app.ProxyUserName, app.ProxyPassword);
    }

    /// <summary>Creates a new <see cref="HttpClientHandler" />.</summary>
    /// <param name="proxyHost">The proxy host.</param>
    /// <param name="proxyPort">The proxy port.</param>
    /// <param name="proxyUserName">The proxy username.</param>
    /// <param name="proxyPassword">The proxy password.</param>
    /// <returns>The <see cref="HttpClientHandler" />.</returns>
    private static HttpClientHandler CreateHttpClientHandler(string proxyHost, int? proxyPort, string proxyUserName, string proxyPassword) =>
        string.IsNullOrEmpty(proxyHost) || proxyPort is null or default(int) ? new RetryOnRedirectClientHandler() : new RetryOnRedirectClientHandler
        { 
            Proxy = WebProxyFactory.Create(proxyHost, proxyPort ?? 0, proxyUserName, proxyPassword),
            UseProxy = true
        };
}
