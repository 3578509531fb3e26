/*
 * Formats each event as one console line made of the time, the provider name padded to 35
 * characters and the formatted message, with payload fields listed underneath only for Critical
 * and Error events.
 */
using System.Diagnostics.Tracing;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Eldatix.CD.Tracing
{
    internal sealed class ConsoleEventTextFormatter : IEventTextFormatter
    {
        private readonly EventPayloadFormatter _payloadFormatter = new EventPayloadFormatter(57);

        public void WriteEvent(EventEntry eventEntry, System.IO.TextWriter writer)
        {
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:T} {1,-35} {2}",
                eventEntry.Timestamp.ToLocalTime(),
                eventEntry.Schema.ProviderName,
                eventEntry.FormattedMessage));

            // Events at lower levels print only the single line.
            if (eventEntry.Schema.Level == EventLevel.Critical ||
                eventEntry.Schema.Level == EventLevel.Error)
            {
                _payloadFormatter.FormatPayload(eventEntry, writer);
            }
        }
    }
}
