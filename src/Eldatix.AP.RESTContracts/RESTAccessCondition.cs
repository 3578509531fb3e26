using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Eldatix.AP.RESTContracts
{
    /// <summary>
    /// Conditions of a REST request, sent as the If-Match, If-None-Match, If-Modified-Since and
    /// If-Unmodified-Since headers.
    /// </summary>
    public class RESTAccessCondition
    {
        public string IfMatchETag { get; set; }

        public string IfNoneMatchETag { get; set; }

        public DateTimeOffset? IfModifiedSinceTime { get; set; }

        public DateTimeOffset? IfNotModifiedSinceTime { get; set; }

        public void ApplyToRequest(HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (IfMatchETag != null)
            {
                // "*" becomes the wildcard tag; any other value is quoted, because
                // EntityTagHeaderValue rejects unquoted tags.
                request.Headers.IfMatch.Add(IfMatchETag == "*" ? EntityTagHeaderValue.Any : new EntityTagHeaderValue(Quote(IfMatchETag)));
            }

            if (IfNoneMatchETag != null)
            {
                request.Headers.IfNoneMatch.Add(IfNoneMatchETag == "*" ? EntityTagHeaderValue.Any : new EntityTagHeaderValue(Quote(IfNoneMatchETag)));
            }

            // Assigning null leaves the header out.
            request.Headers.IfModifiedSince = IfModifiedSinceTime;
            request.Headers.IfUnmodifiedSince = IfNotModifiedSinceTime;
        }

        /// <summary>
        /// Here abc becomes "abc", and "abc" is kept as it is.
        /// </summary>
        private static string Quote(string tag) => tag.StartsWith("\"", StringComparison.Ordinal) ? tag : "\"" + tag + "\"";
    }
}
