/*
 * Named logger that formats messages, optionally holds back those at or below a cache threshold,
 * and fans each line out to its appenders by severity. Log either writes a message immediately and
 * then flushes the cache, or queues it; Flush and the CacheThreshold setter release the queue.
 * Both paths end in writeToAppenders, which splits the text into lines and gives each appender
 * that accepts the severity its own formatted copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Galrito.CompactTalk.Framework.Logging
{
    public class Logger
    {
        #region Static members

        internal static string GetThresholdAsString(Severity threshold)
        {
            switch (threshold)
            {
                case Severity.Debug:   return "DEBUG";
                case Severity.Info:    return "INFO";
                case Severity.Warning: return "WARNING";
                case Severity.Error:   return "ERROR";
                case Severity.Fatal:   return "FATAL";
                default:               return "UNKNOWN";
            }
        }

        /// <summary>
        /// Debug and Info both map to Information and Fatal maps to FailureAudit; any other value
        /// falls back to Information.
        /// </summary>
        internal static EventLogEntryType GetEventLogEntryTypeFromThreshold(Severity threshold)
        {
            switch (threshold)
            {
                case Severity.Debug:   return EventLogEntryType.Information;
                case Severity.Info:    return EventLogEntryType.Information;
                case Severity.Warning: return EventLogEntryType.Warning;
                case Severity.Error:   return EventLogEntryType.Error;
                case Severity.Fatal:   return EventLogEntryType.FailureAudit;
                default:               return EventLogEntryType.Information;
            }
        }

        /// <summary>
        /// Matches case-insensitively, and an unrecognised name yields Info rather than an error.
        /// </summary>
        public static Severity GetThresholdFromString(string thstr)
        {
            switch (thstr.ToUpper())
            {
                case "DEBUG": return Severity.Debug;
                case "INFO": return Severity.Info;
                case "WARNING": return Severity.Warning;
                case "ERROR": return Severity.Error;
                case "FATAL": return Severity.Fatal;
                default: return Severity.Info;
            }
        }

        #endregion

        private List<LogAppender> m_Appenders = new List<LogAppender>();
        private List<LoggerCacheItem> m_Cache = new List<LoggerCacheItem>();
        /// <summary>
        /// Messages whose severity is not above this value are queued instead of written; the
        /// default of -2 lets through any severity whose value exceeds -2.
        /// </summary>
        private Severity m_CacheThreshold = (Severity)(-2);
        private string source;

        #region Constructors

        /// <summary>
        /// Registers with LogManager, replacing any logger already held there under the same
        /// source.
        /// </summary>
        public Logger(string source)
        {
            this.source = source;
            LogManager.RegisterLogger(this);
        }

        public Logger(string source, Severity cacheThreshold)
            : this(source)
        {
            m_CacheThreshold = cacheThreshold;
        }

        #endregion

        public Severity CacheThreshold
        {
            get { return m_CacheThreshold; }
            // Changing the threshold flushes everything already queued, whatever the new value is.
            set
            {
                lock (this)
                {
                    m_CacheThreshold = value;
                    this.Flush();
                }
            }
        }

        public void Flush()
        {
            lock (this)
            {
                if (m_Cache.Count > 0)
                {
                    foreach (var item in m_Cache)
                    {
                        writeToAppenders(item.Severity, item.Message);
                    }

                    m_Cache.Clear();
                }
            }
        }

        public string Source
        {
            get
            {
                return source;
            }
        }

        public LogAppender AddAppender(LogAppender appender)
        {
            lock (m_Appenders)
            {
                m_Appenders.Add(appender);
            }

            return appender;
        }

        public void RemoveAppender(LogAppender appender)
        {
            lock (m_Appenders)
            {
                m_Appenders.Remove(appender);
            }
        }

        public void Log(Severity severity, string format, params object[] args)
        {
            lock (this)
            {
                string text;

                // Only the two-argument Log overload passes null, so only it skips string.Format.
                // The params helpers below always pass an array, even an empty one, so their text
                // still goes through string.Format.
                if (args != null)
                {
                    text = string.Format(format, args);
                }
                else
                {
                    text = format;
                }

                // The message that passes the threshold is written first and the older queued ones
                // follow in arrival order, so the output is not strictly chronological.
                if (severity > m_CacheThreshold)
                {
                    writeToAppenders(severity, text);
                    this.Flush();
                }
                else
                {
                    m_Cache.Add(new LoggerCacheItem(severity, text));
                }
            }
        }

        private void writeToAppenders(Severity severity, string output)
        {
            // Only CRLF separates lines, and empty lines are dropped. "a\r\n\r\nb" becomes two
            // rows, each with its own date and severity prefix, while an empty message writes
            // nothing.
            String[] outputRows = output.Split(new String[]{"\r\n"},StringSplitOptions.RemoveEmptyEntries);
            lock (m_Appenders)
            {
                for (int i = 0; i < outputRows.Length; i++)
                {
                    for (int j = 0; j < m_Appenders.Count; j++)
                    {
                        // Each appender filters on its own, taking a row when the row's severity
                        // is at least that appender's Threshold.
                        if (severity >= m_Appenders[j].Threshold)
                        {
                            m_Appenders[j].writeLog(m_Appenders[j].formatString(severity, outputRows[i]));
                        }
                    }
                }
            }

        }

        public void Debug(String format, params object[] args) {
            this.Log(Severity.Debug, format, args); 
        }

        public void Info(String format, params object[] args) {
            this.Log(Severity.Info, format, args);
        }
        public void Warn(String format, params object[] args) {
            this.Log(Severity.Warning, format, args);
        }
        public void Error(String format, params object[] args) {
            this.Log(Severity.Error, format, args);
        }
        public void Fatal(String format, params object[] args) {
            this.Log(Severity.Fatal, format, args);
        }

        public void Log(Severity severity, string message) {
            Log(severity, message, null); 
        }

        public bool InDebug => false;

        /// <summary>
        /// Overwrites the threshold of the appenders added so far; appenders added later keep their
        /// own.
        /// </summary>
        public void ForceThreshold(Severity threshold) {
            for(int i = 0 ; i < m_Appenders.Count ; i++ ){
                m_Appenders[i].Threshold = threshold;
            }
        }

    }
}
