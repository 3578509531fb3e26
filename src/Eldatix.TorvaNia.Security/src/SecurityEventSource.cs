/*
 * Single EventSource named TorvaNia-Security-Events that reports HTTP retry activity. The Lazy
 * creates it thread-safely on first use of Log, and the constructor registers it with LogListener.
 */
using System;
using System.Diagnostics.Tracing;

using static TorvaNia.Infrastructure.Logging.StorageEventListener;

namespace Eldatix.TorvaNia.Security
{
    internal sealed class SecurityEventSource : EventSource
    {
        private SecurityEventSource()
            : base("TorvaNia-Security-Events")
        {
            LogListener.RegisterEvents(this);
        }
        
        private static readonly Lazy<SecurityEventSource> _instance = new Lazy<SecurityEventSource>(() => new SecurityEventSource(), true);

        public static SecurityEventSource Log => _instance.Value;

        /// <summary>
        /// Overridden with an empty body, so base.Dispose is never called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // NoOp
        }

        [Event(1000, Level = EventLevel.Warning, Message = "{0}/{1}: Retrying '{2}' for {3} time after {4} milliseconds")]
        public void RetryingHttpRequest(int customerId, string user, string url, int retryAttempt, int delay)
        {
            // The id passed to WriteEvent must equal the Event attribute id. The arguments follow
            // placeholders {0} to {4}, for example "42/system: Retrying '...' for 2 time after 500
            // milliseconds".
            WriteEvent(1000, customerId, user, url, retryAttempt, delay);
        }

        [Event(1001, Level = EventLevel.Verbose, Message = "{0}/{1}: Retry policy ignored for '{2}'.")]
        public void RetryPolicyIgnored(int customerId, string user, string url)
        {
            WriteEvent(1001, customerId, user, url);
        }
    }
}
