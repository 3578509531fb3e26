using System;

namespace Eldatix.AP.Store.Module.Tracking
{
    /// <summary>
    /// Information read from the request headers and used for tracking.
    /// </summary>
    public class RequestData
    {
        /// <summary>
        /// Null when the request has no aps_sid header.
        /// </summary>
        public string SessionId { get; set; }

        public string IpAddress { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// GetRequestData always sets this to an empty string.
        /// </summary>
        public string User { get; set; }
    }
}
