// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System.Diagnostics.Tracing;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Schema
{
    /// <summary>
    /// What an event's source declares about it.
    /// </summary>
    public class EventSchema
    {
        public EventSchema(string providerName, string eventName, int id, EventLevel level, string[] payload)
        {
            ProviderName = providerName;
            EventName = eventName;
            Id = id;
            Level = level;
            Payload = payload;
        }

        public string ProviderName { get; }

        public string EventName { get; }

        public int Id { get; }

        public EventLevel Level { get; }

        /// <summary>
        /// The payload's parameter names, in order.
        /// </summary>
        public string[] Payload { get; }
    }
}
