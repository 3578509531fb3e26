/*
 * Holds one queued log event: its message, optional format arguments, source name, level,
 * timestamp and a key that tells apart events sharing a timestamp.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Logging;

public class EventEntity
{
    public ReadOnlyCollection<object> Payload { get; set; }

    public string Message { get; set; }

    public string EventSource { get; set; }

    public EventLevel Level { get; set; }

    public DateTimeOffset Timestamp { get; set; }

    public string Key { get; set; }
}
