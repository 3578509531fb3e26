using System;
using System.Collections.ObjectModel;
using System.Diagnostics.Tracing;

namespace TorvaNia.Infrastructure.Logging
{
    /// <summary>
    /// Event friendly EventWrittenEventArgs copy
    /// </summary>
    public class EventEntity
    {
        /// <summary>
        /// EventWrittenEventArgs.Payload
        /// </summary>
        public ReadOnlyCollection<object> Payload { get; set; }

        /// <summary>
        /// <see cref="EventWrittenEventArgs.Message"/>
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// <see cref="EventWrittenEventArgs.EventSource"/>
        /// </summary>
        public EventSource EventSource { get; set; }

        /// <summary>
        /// <see cref="EventWrittenEventArgs.Level"/>
        /// </summary>
        public EventLevel Level { get; set; }

        /// <summary>
        /// True timestamp from queue
        /// </summary>
        public DateTimeOffset Timestamp { get; set; }
    }
}
