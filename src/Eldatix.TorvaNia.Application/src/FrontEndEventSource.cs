/*
 * Writes front-end errors, front-end log batches and server failures as events of a named
 * EventSource. The source is created lazily once per process and is registered with the storage
 * event listener when it is constructed. The [NonEvent] overloads turn client logs or exceptions
 * into strings and forward them to the event methods, each of which passes WriteEvent the same id
 * as its Event attribute.
 */
using Eldatix.TorvaNia.Security;
using TorvaNia.Infrastructure.Logging;
using System;
using System.Diagnostics.Tracing;
using System.Linq;

namespace Eldatix.TorvaNia.Application
{
    public sealed class FrontEndEventSource : EventSource
    {
        /// <summary>
        /// Thread-safe lazy singleton; the private constructor keeps a second source with the same
        /// name from being created here.
        /// </summary>
        private static readonly Lazy<FrontEndEventSource> Instance = new Lazy<FrontEndEventSource>(() => new FrontEndEventSource(), true);
        public static FrontEndEventSource Log => Instance.Value;

        private FrontEndEventSource() : base("TorvaNia-FrontEnd-Events")
        {
            // Registration sits in the constructor, so it runs once, on the first read of Log.
            StorageEventListener.LogListener.RegisterEvents(this);
        }

        [Event(1, Message = "{0}/{1}({2}): {3}", Level = EventLevel.Error, Task = (EventTask)2, Tags = (EventTags)4)]
        public void FrontEndError(int customerId, string userName, string deviceId, string errorMessage)
        {
            WriteEvent(1, customerId, userName, deviceId, errorMessage);
        }
        
        [NonEvent]
        public void LoggedMessagesByFrontEnd(int customerId, string userName, string deviceId, System.Collections.Generic.IEnumerable<Domain.Model.ClientLog> logs)
        {
            // Joins each log's ToString on its own line after a leading newline; for example, logs
            // A and B become newline, A, newline, B, so the batch starts below the message prefix.
            LoggedMessagesByFrontEnd(customerId, userName, deviceId, Environment.NewLine + string.Join(Environment.NewLine, logs.Select(x=>x.ToString())));
        }

        [Event(2, Message = "{0}/{1}({2}): {3}", Level = EventLevel.Verbose)]
        public void LoggedMessagesByFrontEnd(int customerId, string userName, string deviceId, string messages)
        {
            WriteEvent(2, customerId, userName, deviceId, messages);
        }

        [NonEvent]
        public void FrontEndError(int customerId, string userName, string deviceId, Domain.Model.ClientLog clientError)
        {
            FrontEndError(customerId, userName, deviceId, clientError.ToString());
        }

        [Event(3, Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message) => WriteEvent(3, message);

        [NonEvent]
        public void Failure(Exception exception)
        {
            System.Threading.Thread.CurrentPrincipal.TryGetCustomerId(out int customerId);
            var user = System.Threading.Thread.CurrentPrincipal.GetUserName();
            // The message is the customer id, a slash, the user name, a colon, then the
            // exception's full ToString including inner exceptions and stack trace.
            Failure($"{customerId}/{user}:{exception}");
        }
    }
}
