/*
 * Swaps the host of a URI string and drops the trailing slash.
 */
using System;

namespace Eldatix.TorvaNia.Configuration
{
    /// <summary>
    /// Helps to work with <see cref="Uri"/>.
    /// </summary>
    static class UriHelper
    {
        public static string ReplaceIpAddress(this string source, string ipAddress)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(ipAddress))
            {
                return source;
            }

            var uriBuilder = new UriBuilder(source) { Host = ipAddress };
            return uriBuilder.Uri.ToString().TrimEnd('/');
        }
    }
}
