/*
 * Reads client metadata from request headers and raises a detailed 400 error. Each named getter
 * delegates to one private lookup that matches the header name ignoring case. That lookup yields
 * null when the header is missing or empty. The language getter works from the parsed
 * Accept-Language entries instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Infrastructure;

namespace Eldatix.TorvaNia.Application.Extensions
{
    public static class HttpRequestMessageExtensions
    {
        /// <summary>
        /// Never returns normally; the IHttpActionResult return type only lets callers write
        /// "return request.ThrowDetailedErrorResponse(...)", while the thrown exception carries a
        /// 400 with a DetailedErrorResponse body.
        /// </summary>
        public static IHttpActionResult ThrowDetailedErrorResponse(this HttpRequestMessage request, IEnumerable<string> ids, string message, bool IsCritical = true)
        {
            var h5Response = new DetailedErrorResponse()
            {
                IsCritical = IsCritical,
                Message = message,
                HasDetailedReport = true,
                Ids = ids?.ToArray()
            };

            throw new HttpResponseException(request.CreateResponse(HttpStatusCode.BadRequest, h5Response));
        }

        public static string GetLanguage(this HttpRequestMessage request)
        {
            // With no Accept-Language header the array is empty, so the method returns null.
            var aacceptLanguage = new StringWithQualityHeaderValue[request.Headers.AcceptLanguage.Count];
            request.Headers.AcceptLanguage.CopyTo(aacceptLanguage, 0);
            // An entry without q has a null Quality, which sorts after every entry with a q value;
            // e.g. "en, de;q=0.9" yields "de", and ties keep header order because the sort is
            // stable.
            return aacceptLanguage.OrderByDescending(x => x.Quality)
                .FirstOrDefault()
                ?.Value;
        }

        public static string GetDeviceId(this HttpRequestMessage request)
        {
            return request.GetHeaderValue("DeviceId");
        }

        public static string GetApplicationVersion(this HttpRequestMessage request)
        {
            return request.GetHeaderValue("ApplicationVersion");
        }

        public static string GetLastSynchronizedVersion(this HttpRequestMessage request)
        {
            return request.GetHeaderValue("LastSynchronizedVersion");
        }

        public static string GetUtcNowInTicks(this HttpRequestMessage request)
        {
            return request.GetHeaderValue("UtcNowInTicks");
        }

        public static string GetMacAddress(this HttpRequestMessage request)
        {
            return request.GetHeaderValue("MacAddress");
        }

        private static string GetHeaderValue(this HttpRequestMessage request, string headerKey)
        {
            // A missing header gives the default pair, whose Key is null, so the check below
            // returns null.
            var keyValuePair = request.Headers.SingleOrDefault(keyValuePair => string.Equals(keyValuePair.Key, headerKey, System.StringComparison.InvariantCultureIgnoreCase));
            // Single requires the header to hold exactly one value; a header with several values
            // throws here.
            if (!string.IsNullOrEmpty(keyValuePair.Key) && !string.IsNullOrEmpty(keyValuePair.Value.Single()))
            {
                return keyValuePair.Value.Single();
            }

            return null;
        }
    }
}
