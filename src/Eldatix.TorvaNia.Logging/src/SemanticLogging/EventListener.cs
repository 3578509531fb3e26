/*
 * Forwards EventSource events to Microsoft.Extensions.Logging. The constructor subscribes to each
 * supplied source at EventLevel.LogAlways, which enables every level. OnEventWritten then takes a
 * cached logger named after the source and maps the event level to a LogLevel. It writes a message
 * that GetEventMessage builds from the event's message text and payload.
 */
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;

namespace Eldatix.TorvaNia.Logging.SemanticLogging;

public partial class EventListener : System.Diagnostics.Tracing.EventListener
{
    private readonly ILoggerFactory _loggerFactory;
    private readonly ConcurrentDictionary<string, ILogger> _loggers = new();

    /// <summary>
    /// A null eventSources is accepted and enables nothing.
    /// </summary>
    public EventListener(ILoggerFactory loggerFactory, IEnumerable<EventSource> eventSources)
    {
        _loggerFactory = loggerFactory;

        if (eventSources != null)
        {
            foreach (var eventSource in eventSources)
            {
                EnableEvents(eventSource, EventLevel.LogAlways);
            }
        }
    }

    protected override void OnEventWritten(EventWrittenEventArgs eventData)
    {
        base.OnEventWritten(eventData);

        // One logger per source name, with the name used as the category; it is created on first
        // use and reused for later events from that source.
        var logger = _loggers.GetOrAdd(eventData.EventSource.Name, _loggerFactory.CreateLogger);
        // EventLevel.LogAlways and any level not listed fall through to Trace.
        var logLevel = eventData.Level switch
        {
            EventLevel.Critical => LogLevel.Critical,
            EventLevel.Error => LogLevel.Error,
            EventLevel.Warning => LogLevel.Warning,
            EventLevel.Informational => LogLevel.Information,
            EventLevel.Verbose => LogLevel.Debug,
            _ => LogLevel.Trace
        };

        logger.Log(logLevel, GetEventMessage(eventData));
    }

    /// <summary>
    /// Builds the message in one of three ways. A blank message gives the payload joined by ";", so
    /// a payload of 1 and "a" gives "1;a". A message with a placeholder such as {0} is formatted
    /// with the payload. Any other message gets a space and the joined payload appended.
    /// </summary>
    private static string GetEventMessage(EventWrittenEventArgs eventData)
    {
        if (string.IsNullOrWhiteSpace(eventData.Message))
        {
            return string.Join(";", eventData.Payload.ToArray());
        }

        if (FormatStringRegex().IsMatch(eventData.Message))
        {
            return string.Format(eventData.Message, eventData.Payload.ToArray());
        }

        return eventData.Message + " " + string.Join(";", eventData.Payload.ToArray());
    }

    /// <summary>
    /// Matches a single digit between braces, such as {0} or {7}; "{12}" does not match, so such a
    /// message takes the append path.
    /// </summary>
    [GeneratedRegex(@"({\d})")]
    private static partial Regex FormatStringRegex();
}
