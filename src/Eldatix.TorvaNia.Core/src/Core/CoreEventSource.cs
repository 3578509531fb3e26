/*
 * Defines an EventSource named "TorvaNia-Core-Events" with events 1 to 27 covering failures,
 * ticket store caching, redirects, cookie keys, module start and run slots, and principal
 * rejection. Each event method passes its parameters, in order, to WriteEvent under the same id as
 * its Event attribute. The message placeholders {0}, {1} and onward index those parameters.
 * NonEvent overloads convert Uri and Exception arguments to strings before forwarding.
 */
using System;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Core
{
    /// <summary>
    /// Generates Azure ETW events for performance-related activities.
    /// </summary>
    public class CoreEventSource : EventSource
    {
        /// <summary>
        /// Listeners and ETW sessions enable this source by this name.
        /// </summary>
        public CoreEventSource() : base("TorvaNia-Core-Events") { }

        /// <summary>
        /// Standard exception event.
        /// </summary>
        [Event(eventId: 1, Message = "{0}", Level = EventLevel.Critical)]
        public void Failure(string message)
        {
            // Logged at Critical level, the highest used here.
            WriteEvent(1, message);
        }

        /// <summary>
        /// Logs problem with primary cache.
        /// </summary>
        /// <param name="redisCache">A primary cache name.</param>
        /// <param name="storage">A secondary storage name.</param>
        /// <param name="exception">An exception.</param>
        [Event(eventId: 2, Message = "TicketStore: accessing Redis Cache '{0}' failed, fallbacking to storage '{1}', exception: {2}", Level = EventLevel.Warning)]
        public void AccessingTicketStoreRedisCacheFailed(string redisCache, string storage, string exception)
        {
            // Payload order matches the message: cache name, storage name, exception text.
            WriteEvent(2, redisCache, storage, exception);
        }

        [Event(3, Message = "TicketStore: hybrid redis cache ticket store initialized with redis: '{0}', storage: '{1}'.", Level = EventLevel.Informational)]
        public void TicketStoreIntialized(string redisCache, string storage)
        {
            // Informational counterpart of event 2, with the same first two payload fields.
            WriteEvent(3, redisCache, storage);
        }

        [Event(eventId: 4, Message = "Incomming HTTP request to: {0}, from host '{1}' redirected to {2}", Level = EventLevel.Verbose)]
        public void IncommingHttpRequest(string uri, string host, string redirectUri)
        {
            // Verbose level, so it is recorded only when listeners enable verbose output.
            WriteEvent(4, uri, host, redirectUri);
        }

        /// <summary>
        /// The only event here without an explicit Level.
        /// </summary>
        [Event(eventId: 5, Message = "Redirecting to '{0}'.")]
        public void RemoteAuthenticationRedirectToLoginPage(string url)
        {
            WriteEvent(5, url);
        }

        [Event(eventId: 6, Message = "Getting updated key for cookie (original key = '{0}') failed with exception: {1}", Level = EventLevel.Error)]
        public void GettingUpdatedKeyForCookieFailed(string originalKey, string exception)
        {
            // The exception arrives as text; callers format it themselves.
            WriteEvent(6, originalKey, exception);
        }

        [Event(eventId: 7, Message = "Cookie key updated from '{0}' to '{1}'.", Level = EventLevel.Verbose)]
        public void CookieKeyUpdated(string originalKey, string newKey)
        {
            WriteEvent(7, originalKey, newKey);
        }

        /// <summary>
        /// Will be fired only 1st time in session!
        /// </summary>
        [Event(eventId: 8, Message = "Waiting for slot to start FE CD module.", Level = EventLevel.Informational)]
        public void FECDModuleStartWaitingForLock()
        {
            // Takes no payload; the message text is the whole event.
            WriteEvent(8);
        }

        /// <summary>
        /// Will be fired only 1st time in session!
        /// </summary>
        [Event(eventId: 9, Message = "Slot to start FE CD module acquired.", Level = EventLevel.Informational)]
        public void FECDModuleStartLockAcquired()
        {
            // Pairs with event 8 to mark the start slot being acquired.
            WriteEvent(9);
        }

        /// <summary>
        /// Will be fired only 1st time in session!
        /// </summary>
        [Event(eventId: 10, Message = "Slot for CD module start released from FE.", Level = EventLevel.Informational)]
        public void FECDModuleStartLockReleased()
        {
            // Ends the start-slot sequence begun by events 8 and 9.
            WriteEvent(10);
        }

        [Event(eventId: 11, Message = "Waiting for slot to run FE CD module.", Level = EventLevel.Informational)]
        public void FECDModuleRunWaitingForLock()
        {
            // Events 11 to 13 mirror 8 to 10 for the run slot instead of the start slot.
            WriteEvent(11);
        }

        [Event(eventId: 12, Message = "Slot to run FE CD module acquired.", Level = EventLevel.Informational)]
        public void FECDModuleRunLockAcquired()
        {
            WriteEvent(12);
        }

        [Event(eventId: 13, Message = "Slot for CD module run released from FE.", Level = EventLevel.Informational)]
        public void FECDModuleRunLockReleased()
        {
            WriteEvent(13);
        }

        [Event(eventId: 14, Message = "Principal rejected: incomming url mismatch ('{0}' vs '{1}') for customer: '{2}', signing out cookie '{3}'.", Level = EventLevel.Warning)]
        public void PrincipalRejectedIncommingUrlMismatch(string expectedUrl, string incommingUrl, string customer, string cookie)
        {
            // Four payload fields in message order: expected URL, incoming URL, customer, cookie.
            WriteEvent(14, expectedUrl, incommingUrl, customer, cookie);
        }

        [Event(eventId: 15, Message = "Principal rejected: customer mismatch ('{0}' vs '{1}'), signing out coookie '{2}'", Level = EventLevel.Warning)]
        public void PrincipalRejectedCustomerMismatch(string expectedCustomer, string url, string cookie)
        {
            // Three payload fields: expected customer, URL, cookie.
            WriteEvent(15, expectedCustomer, url, cookie);
        }

        [Event(eventId: 16, Message = "Principal rejected: wrong application version ('{0}' vs '{1}') for customer '{2}' , signing out coookie '{3}'", Level = EventLevel.Warning)]
        public void PrincipalRejectedApplicationVersionMismatch(string expected, string incomming, string customer, string cookie)
        {
            // Four payload fields: expected version, incoming version, customer, cookie.
            WriteEvent(16, expected, incomming, customer, cookie);
        }

        [NonEvent]
        public void IncommingHttpRequest(Uri uri, string host, string redirectUri) => IncommingHttpRequest(uri?.ToString(), host, redirectUri);

        [NonEvent]
        public void Failure(Exception exception) => Failure(exception.ToString());

        [Event(eventId: 17, Message = "Remote authentication error detected, no redirect url specified.", Level = EventLevel.Warning)]
        public void RemoteAuthenticationFailedNoRedirectUrl()
        {
            // Warning with no payload.
            WriteEvent(17);
        }

        [Event(eventId: 18, Message = "Post logout redirect uri changed to '{0}'.", Level = EventLevel.Verbose)]
        public void PostLogoutRedirectUriChanged(string uri)
        {
            // Verbose; payload is the new post-logout URI.
            WriteEvent(18, uri);
        }

        [Event(eventId: 19, Message = "AcrValues changed to '{0}'.", Level = EventLevel.Verbose)]
        public void AcrValuesChanged(string acrValues)
        {
            WriteEvent(19, acrValues);
        }

        [Event(eventId: 20, Message = "Using forwarded header (forwared host header name: {0})", Level = EventLevel.Informational)]
        public void UsingForwardedHeaders(string hostHeaderName)
        {
            // Payload is the header name used for the forwarded host.
            WriteEvent(20, hostHeaderName);
        }

        [Event(eventId: 21, Message = "Running forwarding selector '{0}' for uri '{1}'.", Level = EventLevel.Informational)]
        public void RunningForwardingSelectorForUri(string type, string uri)
        {
            // Payload order: selector type name, then URI.
            WriteEvent(21, type, uri);
        }

        [Event(eventId: 22, Message = "Current '{0}' setting: {1}", Level = EventLevel.Informational)]
        public void UsingSettings(string settingName, string settings)
        {
            // Payload order: setting name, then its rendered value, e.g. the output of
            // VendingMachinesSettings.ToString().
            WriteEvent(22, settingName, settings);
        }

        /// <summary>
        /// Logs problem with azure table cache.
        /// </summary>
        /// <param name="storage">A azure table name.</param>
        /// <param name="exception">An exception.</param>
        [Event(eventId: 23, Message = "TicketStore: accessing Table Storage Cache '{0}' failed, exception: {1}", Level = EventLevel.Warning)]
        public void AccessingTicketStoreFailed(string storage, string exception)
        {
            // Table Storage counterpart of event 2, without a fallback target.
            WriteEvent(23, storage, exception);
        }

        [Event(eventId: 24, Message = "TicketStore: table storage cache ticket store initialized with: '{0}'.", Level = EventLevel.Informational)]
        public void TicketStoreTableStorageIntialized(string storage)
        {
            // Informational counterpart of event 23.
            WriteEvent(24, storage);
        }

        [Event(eventId: 25, Message = "Redirect uri changed from '{0}' to '{1}'.", Level = EventLevel.Verbose)]
        public void RedirectUriChanged(string from, string to)
        {
            // Payload order: old URI, then new URI.
            WriteEvent(25, from, to);
        }

        [Event(eventId: 26, Message = "Found authentication coookie '{0}'.", Level = EventLevel.Verbose)]
        public void FoundAuthenticationCookie(string cookieName)
        {
            WriteEvent(26, cookieName);
        }

        [Event(eventId: 27, Message = "Return uri changed from '{0}' to '{1}'.", Level = EventLevel.Verbose)]
        public void ReturnUriChanged(string from, string to)
        {
            // Payload order: old return URI, then new one.
            WriteEvent(27, from, to);
        }
    }
}
