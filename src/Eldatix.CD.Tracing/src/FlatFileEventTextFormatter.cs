/*
 * Formats each event for the rolling log file as one line made of the time in "u" format, a level
 * label padded to 8 characters, the provider name padded to 38 and the formatted message. Every
 * payload field follows, indented by 68 spaces.
 */
using System.Diagnostics.Tracing;
using System.Globalization;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Eldatix.CD.Tracing
{
    internal sealed class FlatFileEventTextFormatter : IEventTextFormatter
    {
        private readonly EventPayloadFormatter _payloadFormatter = new EventPayloadFormatter(68);

        public void WriteEvent(EventEntry eventEntry, System.IO.TextWriter writer)
        {
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:u} {1,-8} {2,-38} {3}",
                eventEntry.Timestamp.ToLocalTime(),
                GetLevel(eventEntry),
                eventEntry.Schema.ProviderName,
                eventEntry.FormattedMessage));

            // Unlike the console formatter, the file formatter writes the payload for every level.
            _payloadFormatter.FormatPayload(eventEntry, writer);
        }

        /// <summary>
        /// Maps each level to a fixed label. LogAlways and unknown levels give an empty string,
        /// which the 8-wide column pads to blanks.
        /// </summary>
        private static string GetLevel(EventEntry eventEntry)
        {
            switch (eventEntry.Schema.Level)
            {
                case EventLevel.Critical:
                    return "CRITICAL";
                case EventLevel.Error:
                    return "ERROR";
                case EventLevel.Informational:
                    return "INFO";
                case EventLevel.Warning:
                    return "WARNING";
                case EventLevel.Verbose:
                    return "VERBOSE";
                default:
                    return string.Empty;
            }
        }
    }
}
