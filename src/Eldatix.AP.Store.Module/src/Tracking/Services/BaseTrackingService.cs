/*
 * Base for the tracking back-ends. Each subclass implements the three Track overloads and calls
 * GetRequestData to collect the session id, client IP and a UTC timestamp from the incoming
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.AP.Store.Common.Tracking;
using Eldatix.AP.Store.Module.Tracking.Models;
using Eldatix.AP.RESTServer.Infrastructure.Extensions;

namespace Eldatix.AP.Store.Module.Tracking.Services
{
    /// <summary>
    /// Base implementation for ITrackingService
    /// </summary>
    internal abstract class BaseTrackingService : ITrackingService
    {
        public abstract Task Track(HttpRequestMessage request, PackageDownloadTrackingData downloadTrackingData);

        public abstract Task Track(HttpRequestMessage request, DownloadTrackingData trackingData);

        public abstract Task Track(HttpRequestMessage request, InstallationSummaryTrackingData trackingData);

        /// <summary>
        /// Get the data needed for tracking
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        protected RequestData GetRequestData(HttpRequestMessage request)
        {
            // ReadSessionId throws ArgumentNullException for a null request before GetClientIp is
            // reached.
            string sessionId = ReadSessionId(request);

            return new RequestData
            {
                SessionId = sessionId,
                IpAddress = request.GetClientIp(),
                Timestamp = DateTimeOffset.UtcNow,
                User = string.Empty
            };
        }

        private string ReadSessionId(HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Check if we have a session id header
            const string sessionHeader = "aps_sid";
            IEnumerable<string> sessionHeaders;
            // A missing "aps_sid" header gives a null session id. If the header appears more than
            // once, only the first value is used.
            if (!request.Headers.TryGetValues(sessionHeader, out sessionHeaders))
            {
                // No session id
                return null;
            }

            return sessionHeaders.FirstOrDefault();
        }
    }
}
