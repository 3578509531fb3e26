/*
 * Writes log lines as entries in a Windows event log under a named source, which the constructor
 * re-registers against the chosen log. Constructors without a log name use Application, and those
 * without a threshold use Info.
 */
using System.Diagnostics;

namespace Galrito.CompactTalk.Framework.Logging
{
    public class EventLogAppender : LogAppender
    {
        private string strSource;
        private string strLogName;
        private EventLog log;

        public EventLogAppender(Severity threshold, string source, string logname, string format)
            : base(threshold, format)
        {
            strSource = source;
            strLogName = logname;

            // Any existing registration of the source is deleted first so that it can be recreated
            // bound to strLogName.
            if (EventLog.SourceExists(strSource))
            {
                EventLog.DeleteEventSource(strSource);
            }

            EventLog.CreateEventSource(strSource, strLogName);
            log = new EventLog(strLogName);
            log.Source = strSource;
        }

        public EventLogAppender(Severity threshold, string source, string logname)
            : this(threshold, source, logname, DEFAULT_FORMAT)
        {
        }
        public EventLogAppender(Severity threshold, string source)
            : this(threshold, source, "Application", DEFAULT_FORMAT)
        {
        }
        public EventLogAppender(string source, string logname, string format)
            : this(Severity.Info, source, logname, format)
        {
        }
        public EventLogAppender(string source)
            : this(Severity.Info, source, "Application", DEFAULT_FORMAT)
        {
        }

        public override void Dispose()
        {
            log.Dispose();
        }

        public override void writeLog(string text)
        {
            try
            {
                // The entry type comes from this appender's Threshold, not from the message's
                // severity, so every entry from one appender has the same type. Any exception from
                // the write is swallowed.
                log.WriteEntry(text, Logger.GetEventLogEntryTypeFromThreshold(Threshold));
            }
            catch
            {
            }
        }
    }
}
