/*
 * Declares the library's own event source, named Eldatix-CD-Tracing, exposed as one static
 * instance through Log. CDTraceListener enables it on both of its listeners and uses it to report
 * its setup, the file path and each added source.
 */
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Tracing
{
    [EventSource(Name = "Eldatix-CD-Tracing")]
    internal sealed class CDTraceListenerEventSource : EventSource
    {
        public static CDTraceListenerEventSource Log { get; } = new CDTraceListenerEventSource();

        private CDTraceListenerEventSource()
        { }

        [Event(100, Level = EventLevel.Verbose,
            Message = "Initialized with console level {0}, flat file level {1}")]
        public void Initialized(string consoleLevel, string flatFileLevel)
        {
            // The id passed to WriteEvent must match the Event attribute id, and the argument
            // order fills the message placeholders.
            WriteEvent(100, consoleLevel, flatFileLevel);
        }

        [Event(101, Level = EventLevel.Informational,
            Message = "Logging to rolling flat file '{0}'")]
        public void LoggingToRollingFlatFile(string path)
        {
            WriteEvent(101, path);
        }

        [Event(102, Level = EventLevel.Verbose,
            Message = "Event source {0} added")]
        public void EventSourceAdded(string name)
        {
            WriteEvent(102, name);
        }
    }
}
