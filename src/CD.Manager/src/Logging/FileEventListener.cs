/*
 * Sends events from the named EventSource providers to a rolling text file through Semantic
 * Logging's ObservableEventListener, and wraps that listener so the caller stops logging by
 * disposing the returned object. StartListen enables each named source, attaches an asynchronous
 * rolling flat-file sink, and uses the nested formatter to write each event as one tab-separated
 * line. A failure during setup is written to Trace and StartListen returns null, so callers must
 * handle a null result.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Schema;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks;

namespace Eldatix.CD.Manager.Logging
{
    public class FileEventListener : IDisposable
    {
        /// <summary>
        /// The listener that owns the enabled sources and the file sink; Dispose releases it.
        /// </summary>
        private readonly EventListener _eventListener;

        /// <summary>
        /// Private, so instances only come from StartListen, which passes a fully configured
        /// listener.
        /// </summary>
        private FileEventListener(EventListener eventListener)
        {
            _eventListener = eventListener;
        }

        public static FileEventListener StartListen(string fileName, params string[] sources)
        {
            try
            {
                // A null or empty list becomes an empty array so the loop below is safe; the
                // listener then enables no source and nothing reaches the file.
                if (sources == null || sources.Length == 0)
                {
                    sources = new string[0];
                }

                var listener = new ObservableEventListener();
                foreach (var source in sources)
                {
                    // LogAlways as the enabling level means no level filter, and All keywords
                    // means no keyword filter, so every event of the source is delivered.
                    listener.EnableEvents(source, EventLevel.LogAlways, EventKeywords.All);
                }

                // The file rolls when it reaches 10240 KB or when a day passes; rolled files get a
                // "yyyy-MM-dd" timestamp, an increasing number when that name already exists, and
                // at most 100 archives are kept; isAsync makes the sink write in the background.
                listener.LogToRollingFlatFile(fileName,
                                              rollSizeKB: 10240,
                                              timestampPattern: "yyyy-MM-dd",
                                              rollFileExistsBehavior: RollFileExistsBehavior.Increment,
                                              rollInterval: RollInterval.Day,
                                              formatter: new EventTextFormatter(),
                                              maxArchivedFiles: 100,
                                              isAsync: true);

                return new FileEventListener(listener);
            }
            catch (Exception ex)
            {
                // Setup errors are only traced; the caller gets null instead of an exception.
                Trace.WriteLine(ex.ToString());
            }

            return null;
        }

        public void Dispose()
        {
            _eventListener?.Dispose();
        }

        /// <summary>
        /// Writes one line per event: timestamp, provider, three-letter level, event name with a
        /// colon, message, then the payload pairs, e.g. "…\tMyProvider\tERR\tFailed:\tCould not
        /// copy [path : a.txt] ".
        /// </summary>
        private class EventTextFormatter : IEventTextFormatter
        {
            public void WriteEvent(EventEntry eventEntry, TextWriter writer)
            {
                writer.WriteLine(
                                 "{0}\t{1}\t{2}\t{3}:\t{4} {5}",
                                 eventEntry.Timestamp,
                                 eventEntry.Schema.ProviderName,
                                 FormatLevel(eventEntry.Schema.Level),
                                 eventEntry.Schema.EventName,
                                 eventEntry.FormattedMessage,
                                 FormatPayload(eventEntry));
            }

            /// <summary>
            /// Pairs each payload value with the schema's payload name at the same index, e.g.
            /// names {id, path} and values {5, "a"} give "[id : 5] [path : a] " with a trailing
            /// space; a failing pair is skipped so the rest still appear.
            /// </summary>
            private static string FormatPayload(EventEntry entry)
            {
                EventSchema schema = entry.Schema;

                var values = new StringBuilder();
                ReadOnlyCollection<object> payloadCollection = entry.Payload;
                for (int index = 0; index < payloadCollection.Count; index++)
                {
                    try
                    {
                        values.AppendFormat("[{0} : {1}] ", schema.Payload[index], payloadCollection[index]);
                    }
                    catch
                    {
                        //We do not want to break something if logging goes wrong
                    }
                }

                return values.ToString();
            }

            /// <summary>
            /// Levels not listed, such as LogAlways, give an empty string, leaving the level column
            /// blank.
            /// </summary>
            private string FormatLevel(EventLevel level)
            {
                switch (level)
                {
                    case EventLevel.Critical:
                        return "CRI";

                    case EventLevel.Error:
                        return "ERR";

                    case EventLevel.Informational:
                        return "INF";

                    case EventLevel.Warning:
                        return "WAR";

                    case EventLevel.Verbose:
                        return "VER";

                    default:
                        return string.Empty;
                }
            }
        }
    }
}
