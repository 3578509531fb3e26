using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Eldatix.CD.Storage
{
    /// <summary>
    ///     Provides a method to convert an instance of <see cref="CDAccessCondition" /> to headers, compatible with
    ///     <see cref="HttpClient" />.
    /// </summary>
    internal static class CDAccessConditionsExtension
    {
        /// <summary>
        ///     Applies an instance of <see cref="CDAccessCondition" /> to an instance of <see cref="HttpRequestMessage" />.
        /// </summary>
        /// <param name="accessCondition">Access condition to apply</param>
        /// <param name="request">Request where the access condition will be applied</param>
        public static void ApplyToRequest(this CDAccessCondition accessCondition, HttpRequestMessage request)
        {
            if (accessCondition == null)
            {
                throw new ArgumentNullException(nameof(accessCondition));
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Both date headers are assigned unconditionally, so a null on the condition clears
            // any value already on the request.
            request.Headers.IfModifiedSince = accessCondition.IfModifiedSinceTime;

            request.Headers.IfUnmodifiedSince = accessCondition.IfNotModifiedSinceTime;

            // Null or empty ETags add no header. A non-empty one is quoted first because
            // EntityTagHeaderValue takes only a quoted tag.
            if (!string.IsNullOrEmpty(accessCondition.IfMatchETag))
            {
                request.Headers.IfMatch.Add(new EntityTagHeaderValue(QuoteETag(accessCondition.IfMatchETag)));
            }

            if (!string.IsNullOrEmpty(accessCondition.IfNoneMatchETag))
            {
                request.Headers.IfNoneMatch.Add(new EntityTagHeaderValue(QuoteETag(accessCondition.IfNoneMatchETag)));
            }
        }

        /// <summary>
        ///     Quotes an ETag if not already quoted.
        /// </summary>
        /// <param name="etag">ETag to quote.</param>
        /// <returns>Quoted version of the ETag parameter.</returns>
        private static string QuoteETag(string etag)
        {
            // Each end is checked separately. abc becomes "abc", "abc gets only a closing quote,
            // and "abc" is unchanged.
            if (etag.First() != '\"')
            {
                etag = "\"" + etag;
            }

            if (etag.Last() != '\"')
            {
                etag = etag + "\"";
            }

            return etag;
        }
    }
}
