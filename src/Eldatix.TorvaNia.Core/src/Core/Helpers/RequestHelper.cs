using System;
using Microsoft.AspNetCore.Http;

namespace Eldatix.TorvaNia.Core.Helpers;

/// <summary>
/// Helper for handling web-requests.
/// </summary>
public static class RequestHelper
{
#pragma warning disable CS1574
    /// <summary>
    /// Compounds full url from current <see cref="HttpRequest"/> <paramref name="request"/>.
    /// </summary>
    /// <param name="request">Current HTTP request</param>
    /// <returns>A full URL like 'http://localhost:5005/Location/Index'.</returns>
    /// <remarks>
    /// Copied from the: https://stackoverflow.com/questions/41000028/httprequest-extension-method-to-get-the-absolute-uri .
    /// </remarks>
#pragma warning restore CS1574
    public static Uri GetUri(this HttpRequest request)
    {
        // PathBase and Path are joined so an app hosted under a sub-path keeps that prefix in the
        // rebuilt address.
        var uriBuilder = new UriBuilder
        {
            Scheme = request.Scheme,
            Host = request.Host.Host,
            Path = (request.PathBase + request.Path).ToString(),
            Query = request.QueryString.ToString()
        };
        // Set only when the Host header carries a port. Otherwise UriBuilder keeps -1, which means
        // the scheme default, and no port is written.
        if (request.Host.Port.HasValue)
            uriBuilder.Port = request.Host.Port.Value;
        return uriBuilder.Uri;
    }
}
