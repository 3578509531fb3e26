/*
 * Formats semantic logging entries as one tab-separated text line each: timestamp, provider name,
 * a three-letter level, event name, the formatted message and the payload as name/value pairs.
 */
using System.Diagnostics.Tracing;
using System.IO;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Schema;

namespace Eldatix.CD.Admin.Client.Logging
{
      /// <summary>
    /// Event text formatter
    /// </summary>
    internal class EventTextFormatter : IEventTextFormatter
    {
        /// <summary>
        /// Write and fromat the event entry into output writer
        /// </summary>
        /// <param name="eventEntry">The target event entry</param>
        /// <param name="writer">The output writer</param>
        public void WriteEvent(EventEntry eventEntry, TextWriter writer)
        {
            // For an Error event whose message argument is "boom", the fields after the provider
            // read ERR, Error:, Error: boom and [message : boom].
            writer.WriteLine("{0}\t{1}\t{2}\t{3}:\t{4} {5}",
                eventEntry.Timestamp,
                eventEntry.Schema.ProviderName,
                this.FormatLevel(eventEntry.Schema.Level),
                eventEntry.Schema.EventName,
                eventEntry.FormattedMessage,
                FormatPayload(eventEntry));
        }

        private static string FormatPayload(EventEntry entry)
        {
            EventSchema schema = entry.Schema;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < entry.Payload.Count; i++)
            {
                // A payload item that cannot be formatted, such as one without a matching schema
                // name, is left out silently and the remaining items are still written.
                try
                {
                    sb.AppendFormat("[{0} : {1}] ", schema.Payload[i], entry.Payload[i]);
                }
                catch
                {
                }
            }

            return sb.ToString();
        }

        private string FormatLevel(EventLevel level)
        {
            switch (level)
            {
                case EventLevel.Critical: return "CRI";
                case EventLevel.Error: return "ERR";
                case EventLevel.Informational: return "INF";
                case EventLevel.Warning: return "WAR";
                case EventLevel.Verbose: return "VER";
                // Levels outside the five named ones, such as LogAlways, print as an empty field.
                default: return string.Empty;
            }
        }
    }
}
