using System;
using System.Linq;

namespace Eldatix.CD.Storage
{
    /// <summary>
    ///     Contains helper methods for <see cref="Uri" />.
    /// </summary>
    internal static class UriExtension
    {
        /// <summary>
        ///     Return the last segment of an <see cref="Uri" />.
        /// </summary>
        public static string LastSegment(this Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            // Segments keep their trailing slash, so for /c/ the last segment is "c/". Callers
            // trim it when they need the bare name.
            return uri.Segments.Last();
        }

        /// <summary>
        ///     Append a new query parameter to an existing <see cref="Uri" />.
        /// </summary>
        /// <param name="uri">Uri</param>
        /// <param name="key">Query parameter key</param>
        /// <param name="value">Query parameter value</param>
        /// <returns>A new Uri including the added query parameter</returns>
        public static Uri AddQueryParameter(this Uri uri, string key, string value)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(key));
            }

            // Key and value are percent-encoded, so an '&' or '=' inside them cannot split the
            // pair.
            key = Uri.EscapeDataString(key);
            value = Uri.EscapeDataString(value);

            var query = $"{key}={value}";

            var builder = new UriBuilder(uri);

            if (string.IsNullOrEmpty(builder.Query))
            {
                builder.Query = query;
            }
            else
            {
                // The Query getter returns the leading '?', and on .NET Framework the setter adds
                // one, so it is stripped first. Example: ?comp=list plus marker=m gives
                // ?comp=list&marker=m.
                builder.Query = builder.Query.Substring(1) + "&" + query;
            }

            return builder.Uri;
        }
    }
}
