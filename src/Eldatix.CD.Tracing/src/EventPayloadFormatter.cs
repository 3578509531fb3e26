/*
 * Writes an event's payload as one indented "name: value" line per field, pairing the schema's
 * payload names with the entry's values, then a blank line if any field was written.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;

namespace Eldatix.CD.Tracing
{
    internal sealed class EventPayloadFormatter
    {
        private readonly string _padding;

        public EventPayloadFormatter(int padding)
        {
            _padding = new string(' ', padding);
        }

        public void FormatPayload(EventEntry entry, TextWriter writer)
        {
            // Zip stops at the shorter sequence, so surplus names or values are dropped.
            var data = entry.Schema.Payload.Zip(entry.Payload, Tuple.Create);
            var writtenAny = false;
            foreach (var tuple in data)
            {
                // A field whose write throws is skipped, and the remaining fields still print.
                try
                {
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2}",
                        _padding, tuple.Item1, tuple.Item2));
                    writtenAny = true;
                }
                catch
                { }
            }
            if (writtenAny)
            {
                writer.WriteLine();
            }
        }
    }
}
