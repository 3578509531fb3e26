// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Schema;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    /// <summary>
    /// One event as received by an ObservableEventListener.
    /// </summary>
    public class EventEntry
    {
        public EventEntry(Guid sourceId, int eventId, string formattedMessage, ReadOnlyCollection<object> payload,
            DateTimeOffset timestamp, EventSchema schema)
        {
            ProviderId = sourceId;
            EventId = eventId;
            FormattedMessage = formattedMessage;
            Payload = payload;
            Timestamp = timestamp;
            Schema = schema;
        }

        public Guid ProviderId { get; }

        public int EventId { get; }

        /// <summary>
        /// The event's message with the payload put in its placeholders.
        /// </summary>
        public string FormattedMessage { get; }

        public ReadOnlyCollection<object> Payload { get; }

        public DateTimeOffset Timestamp { get; }

        public EventSchema Schema { get; }
    }
}
