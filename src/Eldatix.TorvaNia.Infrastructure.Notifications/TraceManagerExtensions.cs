using System.Diagnostics;
using Microsoft.AspNet.SignalR.Tracing;
using Eldatix.TorvaNia.Domain.Services.EventSource;

namespace Eldatix.TorvaNia.Infrastructure.Notifications
{
    public static class TraceManagerExtensions
    {
        private static readonly string[] SignalRTraceSources =
        {
            "SignalR.HubDispatcher",
            "SignalR.Transports.LongPollingTransport",
        };

        /// <summary>
        /// Sends SignalR's traces at <paramref name="level"/> and above to the event source, through one listener
        /// named <paramref name="name"/> a trace source (set again, it replaces the earlier one).
        /// </summary>
        public static void SetListener(this ITraceManager traceManager, SourceLevels level, ISignalrHubEventSource eventSource, string name)
        {
            traceManager.Switch.Level = level;
            foreach (var sourceName in SignalRTraceSources)
            {
                var source = traceManager[sourceName];
                source.Listeners.Remove(name);
                source.Listeners.Add(new EventSourceTraceListener(eventSource) { Name = name });
            }
        }

        private sealed class EventSourceTraceListener : TraceListener
        {
            private readonly ISignalrHubEventSource _eventSource;

            public EventSourceTraceListener(ISignalrHubEventSource eventSource)
            {
                _eventSource = eventSource;
            }

            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
            {
                switch (eventType)
                {
                    case TraceEventType.Critical:
                        _eventSource.SignalRHubCritical(message);
                        break;
                    case TraceEventType.Error:
                        _eventSource.SignalRHubError(message);
                        break;
                    case TraceEventType.Warning:
                        _eventSource.SignalRHubWarn(message);
                        break;
                    case TraceEventType.Information:
                        _eventSource.SignalRHubInfo(message);
                        break;
                    default:
                        _eventSource.SignalRHubVerbose(message);
                        break;
                }
            }

            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
                => TraceEvent(eventCache, source, eventType, id, args == null ? format : string.Format(format, args));

            public override void Write(string message) => _eventSource.SignalRHubVerbose(message);

            public override void WriteLine(string message) => _eventSource.SignalRHubVerbose(message);
        }
    }
}
