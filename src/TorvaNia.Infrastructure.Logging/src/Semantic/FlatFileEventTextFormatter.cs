/*
 * Formats events for a log file as one line of timestamp, level word, provider name and message.
 * The payload lines follow for every event, indented by 68 spaces.
 */
using System.IO;
using System.Diagnostics.Tracing;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace TorvaNia.Infrastructure.Logging.Semantic
{
    sealed class FlatFileEventTextFormatter : IEventTextFormatter
    {
        public void WriteEvent(EventEntry eventEntry, TextWriter writer)
        {
            // The level is padded to 8 characters and the provider name to 38, which keeps the
            // message column aligned.
            writer.WriteLine(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "{0:u} {1,-8} {2,-38} {3}",
                    eventEntry.Timestamp.ToLocalTime(),
                    GetLevel(eventEntry),
                    eventEntry.Schema.ProviderName,
                    eventEntry.FormattedMessage));

            _payloadFormatter.FormatPayload(eventEntry, writer);
        }

        private static string GetLevel(EventEntry eventEntry)
        {
            switch (eventEntry.Schema.Level)
            {
                case EventLevel.Critical: return "CRITICAL";
                case EventLevel.Error: return "ERROR";
                case EventLevel.Informational: return "INFO";
                case EventLevel.Warning: return "WARNING";
                case EventLevel.Verbose: return "VERBOSE";
                // LogAlways and any other unlisted level give an empty string, which leaves the
                // level column blank.
                default: return string.Empty;
            }
        }

        readonly EventPayloadFormatter _payloadFormatter = new EventPayloadFormatter(68);
    }
}
