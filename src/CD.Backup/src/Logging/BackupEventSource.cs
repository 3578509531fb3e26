/*
 * Writes backup log messages as ETW events through the shared static Log instance. Error, Warn and
 * Info (event ids 1 to 3) take a finished message. Their NonEvent overloads apply string.Format
 * first, and the exception overloads flatten an exception into text fields before formatting.
 */
namespace Eldatix.CD.Backup.Logging
{
    using System;
    using System.Diagnostics.Tracing;

    [EventSource(Name = "Eldatix-ApplicationPlatform-Backup")]
    public class BackupEventSource : EventSource
    {
        public static BackupEventSource Log = new BackupEventSource();

        [Event(1, Message = "Backup error: {0}", Level = EventLevel.Error)]
        public void Error(string message)
        {
            this.WriteEvent(1, message);
        }

        [NonEvent]
        public void Error(string message, params object[] args)
        {
            // A placeholder index beyond args makes string.Format throw FormatException here, and
            // no event is written.
            this.Error(string.Format(message, args));
        }

        [Event(2, Message = "Backup info: {0}", Level = EventLevel.Warning)]
        public void Warn(string message)
        {
            this.WriteEvent(2, message);
        }

        [NonEvent]
        public void Warn(string message, params object[] args)
        {
            this.Warn(string.Format(message, args));
        }

        [Event(3, Message = "Backup info: {0}", Level = EventLevel.Informational)]
        public void Info(string message)
        {
            this.WriteEvent(3, message);
        }

        [NonEvent]
        public void Info(string message, params object[] args)
        {
            this.Info(string.Format(message, args));
        }

        [NonEvent]
        public void Error(Exception ex)
        {
            ExceptionInfo debugEx = this.GetExceptionInfo(ex);
            // The format "{1}" takes only the second argument, the ex.ToString() text, which
            // already contains the type, message and stack trace.
            this.Error("{1}", new object[] { debugEx.Type, debugEx.Message, debugEx.StackTrace, debugEx.Formatted });
        }

        [NonEvent]
        public void Error(string message, Exception ex)
        {
            ExceptionInfo debugEx = this.GetExceptionInfo(ex);
            // Placeholders in message select fields: {0} is the type name, {1} and {3} are the
            // ex.ToString() text and {2} is the stack trace.
            this.Error(message, new object[] { debugEx.Type, debugEx.Message, debugEx.StackTrace, debugEx.Formatted });
        }

        private class ExceptionInfo
        {
            public string Type { get; set; }

            public string Message { get; set; }

            public string StackTrace { get; set; }

            public string Formatted { get; set; }
        }

        [NonEvent]
        private ExceptionInfo GetExceptionInfo(Exception ex)
        {
            var debugEx = new ExceptionInfo();
            debugEx.Type = ex.GetType().FullName;
            // Message and Formatted both hold ToString(), which includes inner exceptions and the
            // stack trace.
            debugEx.Message = ex.ToString();
            debugEx.StackTrace = ex.StackTrace;
            debugEx.Formatted = ex.ToString();
            return debugEx;
        }
    }
}
