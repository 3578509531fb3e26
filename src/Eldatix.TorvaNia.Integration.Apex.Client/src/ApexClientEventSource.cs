/*
 * Logs Apex client activity as events under the source name "TorvaNia-Integration-ApexClient",
 * using one lazily created instance exposed as Log. The constructor registers that instance with
 * the storage event listener. NonEvent overloads turn objects or exceptions into strings before
 * forwarding them to the typed event methods, which call WriteEvent.
 */
using System;
using System.Diagnostics.Tracing;
using System.Threading;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Security;
using static TorvaNia.Infrastructure.Logging.StorageEventListener;

namespace Eldatix.TorvaNia.Integration.Apex.Client {
    public class ApexClientEventSource : EventSource {
        /// <summary>
        /// Lazy creation means the constructor, and so listener registration, runs only on the
        /// first access to Log.
        /// </summary>
        private static readonly Lazy<ApexClientEventSource> Instance = new Lazy<ApexClientEventSource>(() => new ApexClientEventSource());

        public static ApexClientEventSource Log => Instance.Value;

        private ApexClientEventSource() : base("TorvaNia-Integration-ApexClient") {
            LogListener.RegisterEvents(this);
        }

        protected override void Dispose(bool disposing) { }

        /// <summary>
        /// Prefixes the message with the customer id and user name from Thread.CurrentPrincipal, in
        /// the form "customer/user:exception text".
        /// </summary>
        [NonEvent]
        public void Failure(Exception exception) {
            Thread.CurrentPrincipal.TryGetCustomerId(out var customerId);
            var userName = Thread.CurrentPrincipal.GetUserName();
            Failure($"{customerId}/{userName}:{exception}");
        }

        /// <summary>
        /// Serializes the parameter to JSON, and a null parameter is passed on as null rather than
        /// as the string "null".
        /// </summary>
        [NonEvent]
        public void CallingApiMethod(string name, object parameter, string token) => CallingApiMethod(name, parameter != null ? JsonConvert.SerializeObject(parameter) : null, token);
        [NonEvent]
        public void GettingResponse(string name, object response) => GettingResponse(name, response != null ? JsonConvert.SerializeObject(response) : null);

        /// <summary>
        /// Each Event id must equal the number passed to WriteEvent in its method, or EventSource
        /// reports a mismatch.
        /// </summary>
        [Event(1, Level = EventLevel.Error, Message = "{0}")]
        public void Failure(string message) => WriteEvent(1, message);

        /// <summary>
        /// The token argument becomes part of the logged message, and the only call shown here
        /// passes null.
        /// </summary>
        [Event(2, Level = EventLevel.Informational, Message = "Calling: '{0}' with parameter: {1} and token {2}")]
        public void CallingApiMethod(string name, string parameter, string token) => WriteEvent(2, name, parameter, token);

        [Event(3, Level = EventLevel.Verbose, Message = "Response: '{0}' with result: {1}")]
        public void GettingResponse(string name, string response) => WriteEvent(3, name, response);

        [Event(4, Level = EventLevel.Warning, Message = "Invalid token detected. Getting new one...")]
        public void InvalidTokenDetected() => WriteEvent(4);

        [Event(5, Level = EventLevel.Verbose, Message = "Payload obtained: {0}")]
        public void ReceivingPayload(string payload) => WriteEvent(5, payload);

        [Event(6, Level = EventLevel.Informational, Message = "Found order '{0}' not created by TorvaNia (without proper external customer number). Ignoring...")]
        public void FoundOrderOutsideOfTorvaNia(string orderId) => WriteEvent(6, orderId);

        [Event(7, Level = EventLevel.Warning, Message = "Calling Apex API failed, waiting '{0}' ms and retrying... ({1})")]
        public void CallingApexApiFailedRetryingIn(string waitTime, string exception) => WriteEvent(7, waitTime, exception);
        [Event(8, Level = EventLevel.Warning, Message = "Invalid token detected from IOException. Getting new one...")]
        public void InvalidTokenDetectedFromIOException() => WriteEvent(8);
    }
}
