/*
 * Base for log outputs. It holds a severity Threshold, which Logger compares against each message,
 * and a Format template that formatString fills in before Logger calls the subclass's writeLog.
 * Constructors without a threshold use Info, and those without a format use DEFAULT_FORMAT.
 */
using System;

namespace Galrito.CompactTalk.Framework.Logging
{
    public abstract class LogAppender : IDisposable
    {
        #region Constants

        /// <summary>
        /// This is the default format, used by all Appenders, if no other format is specified.
        /// </summary>
        public const string DEFAULT_FORMAT = "@DATE @TIME|@SEVERITY|@MESSAGE";

        #endregion // Constants	

        #region Public Methods

        public abstract void Dispose();
        public abstract void writeLog(string text);

        #endregion // Public Methods

        #region Protected Contructors

        protected LogAppender(Severity threshold, string format)
        {
            this.Threshold = threshold;
            this.Format = format;
        }

        protected LogAppender(Severity threshold) : this(threshold, DEFAULT_FORMAT) { }

        #endregion // Protected Constructors

        #region Public Contructors

        public LogAppender(string format) : this(Severity.Info, format) { }

        public LogAppender() : this(Severity.Info, DEFAULT_FORMAT) { }

        #endregion // Public Constructors

        #region Properties

        public Severity Threshold
        {
            get;
            set;
        }

        public string Format
        {
            get;
            set;
        }

        #endregion // Properties

        /// <summary>
        /// Replaces the tokens in order, with the message inserted last so that any @ tokens inside
        /// its text are left as they are. With DEFAULT_FORMAT, an Info message becomes
        /// "&lt;yyyy-MM-dd&gt; &lt;HH:mm:ss.fff&gt;|INFO   |text", the severity padded to seven
        /// characters, the length of WARNING.
        /// </summary>
        public string formatString(Severity severity, string text)
        {
            String format = this.Format;
            DateTime dt = DateTime.Now.ToLocalTime();
            String line = format.Replace("@DATE", dt.ToString("yyyy-MM-dd")).Replace("@TIME", dt.ToString("HH:mm:ss.fff"));
            String sev = Logger.GetThresholdAsString(severity); 
            sev = sev.PadRight(7,' ');
            line = line.Replace("@SEVERITY", sev).Replace("@MESSAGE", text);
            return line;
        }

    } 
}
