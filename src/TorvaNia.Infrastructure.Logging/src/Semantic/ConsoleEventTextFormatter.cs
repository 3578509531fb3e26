/*
 * Formats events for the console as one line of local time, provider name and formatted message.
 * An indented list of payload names and values is added only for critical and error events.
 * EventPayloadFormatter writes that list and is also used by the flat-file formatter, with each
 * caller choosing its own indent.
 */
using System.IO;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using System;

namespace TorvaNia.Infrastructure.Logging.Semantic
{
    sealed class ConsoleEventTextFormatter : IEventTextFormatter
    {
        public void WriteEvent(EventEntry eventEntry, TextWriter writer)
        {
            // The provider name is left-aligned in a 35-character column so that messages line up.
            writer.WriteLine(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "{0:T} {1,-35} {2}",
                    eventEntry.Timestamp.ToLocalTime(),
                    eventEntry.Schema.ProviderName,
                    eventEntry.FormattedMessage));

            if(eventEntry.Schema.Level==EventLevel.Critical || eventEntry.Schema.Level == EventLevel.Error)
                _payloadFormatter.FormatPayload(eventEntry, writer);
        }
        readonly EventPayloadFormatter _payloadFormatter = new EventPayloadFormatter(57);
    }

    sealed class EventPayloadFormatter
    {
        private readonly string _padding;

        public EventPayloadFormatter(int padding)
        {
            _padding = new string(' ', padding);
        }

        public void FormatPayload(EventEntry entry, TextWriter writer)
        {
            // Zip pairs each schema payload name with the value at the same position, and it stops
            // at the end of the shorter sequence.
            var payloadValues =
                entry.Schema.Payload.Zip(entry.Payload, Tuple.Create);

            bool hasPrinted = false;
            foreach(var pair in payloadValues)
            {
                // A pair that fails to format or write is skipped silently, so one bad value does
                // not stop the remaining pairs.
                try
                {
                    writer.WriteLine(
                           string.Format(
                               CultureInfo.InvariantCulture,
                               "{0} {1}: {2}",
                               _padding,
                               pair.Item1,
                               pair.Item2));
                    hasPrinted = true;
                }
                catch { }
            }

            // Leave an empty line if we printed any data
            if (hasPrinted)
                writer.WriteLine();
        }
    }
}
