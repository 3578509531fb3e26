/*
 * Routes events from registered event sources to two Semantic Logging listeners, one writing to
 * the console and one to a rolling flat file, each filtered by its own minimum level. The
 * constructor wires the console sink at once and registers the library's own event source. The
 * file listener has no sink until LogToRollingFlatFile is called. Each AddEventSource call enables
 * the source on both listeners with the levels fixed at construction, and Dispose releases both
 * listeners.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;

namespace Eldatix.CD.Tracing
{
    public sealed class CDTraceListener : IDisposable
    {
        private static CDTraceListenerEventSource Log => CDTraceListenerEventSource.Log;

        private readonly EventLevel _consoleLevel;
        private readonly EventLevel _flatFileLevel;
        private readonly ObservableEventListener _consoleListener = new ObservableEventListener();
        private readonly ObservableEventListener _flatFileListener = new ObservableEventListener();

        /// <summary>
        /// LogAlways, the default, enables events of every level on that listener.
        /// </summary>
        public CDTraceListener(EventLevel consoleLevel = EventLevel.LogAlways,
            EventLevel flatFileLevel = EventLevel.LogAlways)
        {
            _consoleLevel = consoleLevel;
            _flatFileLevel = flatFileLevel;

            // The console sink is attached before any source is enabled, so the Initialized event
            // below can already reach the console if its level allows.
            ConsoleLog.LogToConsole(_consoleListener, new ConsoleEventTextFormatter(), new ConsoleColorMapper());
            AddEventSource(Log);
            Log.Initialized(consoleLevel.ToString(), flatFileLevel.ToString());
        }

        public string LogToRollingFlatFile(string directory, string suffix = null)
        {
            if (directory == null)
            {
                throw new ArgumentNullException(nameof(directory));
            }

            // The file name is the current UTC time in Unix seconds plus an optional dash-prefixed
            // suffix, so suffix "run" gives "<seconds>-run.log" and a null or empty suffix gives
            // "<seconds>.log".
            var timestampString = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            if (!string.IsNullOrEmpty(suffix))
            {
                suffix = "-" + suffix;
            }
            var path = Path.Combine(directory, timestampString + suffix + ".log");
            Log.LoggingToRollingFlatFile(path);

            // The file rolls daily or by size, stamping archives with yyyy-MM-dd and incrementing
            // the name when the target already exists.
            RollingFlatFileLog.LogToRollingFlatFile(_flatFileListener, path, 10485760, "yyyy-MM-dd",
                Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks.RollFileExistsBehavior.Increment,
                Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks.RollInterval.Day,
                new FlatFileEventTextFormatter(), 100, true);

            // The full path is returned so the caller can report where the file log goes.
            return path;
        }

        public void AddEventSource(string eventSourceName)
        {
            if (eventSourceName == null)
            {
                throw new ArgumentNullException(nameof(eventSourceName));
            }

            Log.EventSourceAdded(eventSourceName);
            // The source is enabled on both listeners, each with its own level, so its events can
            // reach the console and the file alike.
            _consoleListener.EnableEvents(eventSourceName, _consoleLevel);
            _flatFileListener.EnableEvents(eventSourceName, _flatFileLevel);
        }

        public void AddEventSource(EventSource eventSource)
        {
            if (eventSource == null)
            {
                throw new ArgumentNullException(nameof(eventSource));
            }

            Log.EventSourceAdded(eventSource.Name);
            _consoleListener.EnableEvents(eventSource, _consoleLevel);
            _flatFileListener.EnableEvents(eventSource, _flatFileLevel);
        }

        public void Dispose()
        {
            _consoleListener.Dispose();
            _flatFileListener.Dispose();
        }
    }
}
