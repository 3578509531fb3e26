/*
 * Emits the admin client's log events through an EventSource, using the shared Log instance. The
 * four string events carry one message each. The NonEvent overloads format their arguments, or an
 * exception, into a single string and forward it to the matching event method.
 */
using System;
using System.Diagnostics.Tracing;

namespace Eldatix.CD.Admin.Client.Logging
{
    [EventSource(Name = "Eldatix-ApplicationPlatform-Admin")]
    internal class AdminEventSource : EventSource
    {
        private class ExceptionInfo
        {
            public string Type
            {
                get;
                set;
            }

            public string Message
            {
                get;
                set;
            }

            public string StackTrace
            {
                get;
                set;
            }

            public string Formatted
            {
                get;
                set;
            }
        }

        public static AdminEventSource Log = new AdminEventSource();

        /// <summary>
        /// The id in each Event attribute matches the id passed to WriteEvent in that method.
        /// </summary>
        [Event(1, Message = "Error: {0}", Level = EventLevel.Error)]
        public void Error(string message)
        {
            this.WriteEvent(1, message);
        }

        /// <summary>
        /// NonEvent keeps these overloads from being treated as separate events; the message is a
        /// string.Format pattern, so unmatched braces or a placeholder index past the arguments
        /// throw FormatException.
        /// </summary>
        [NonEvent]
        public void Error(string message, params object[] args)
        {
            this.Error(string.Format(message, args));
        }

        [Event(2, Message = "Info: {0}", Level = EventLevel.Warning)]
        public void Warn(string message)
        {
            this.WriteEvent(2, message);
        }

        [NonEvent]
        public void Warn(string message, params object[] args)
        {
            this.Warn(string.Format(message, args));
        }

        [Event(3, Message = "Info: {0}", Level = EventLevel.Informational)]
        public void Info(string message)
        {
            this.WriteEvent(3, message);
        }

        [Event(4, Message = "Starting: {0}", Level = EventLevel.Informational)]
        public void Starting(string message)
        {
            this.WriteEvent(4, message);
        }

        [NonEvent]
        public void Info(string message, params object[] args)
        {
            this.Info(string.Format(message, args));
        }

        [NonEvent]
        public void Error(Exception ex)
        {
            AdminEventSource.ExceptionInfo exceptionInfo = this.GetExceptionInfo(ex);
            // The format "{1}" selects the second argument, so the logged text is ex.ToString().
            this.Error("{1}", new object[]
            {
                exceptionInfo.Type, 
                exceptionInfo.Message, 
                exceptionInfo.StackTrace, 
                exceptionInfo.Formatted
            });
        }

        [NonEvent]
        public void Error(string message, Exception ex)
        {
            AdminEventSource.ExceptionInfo exceptionInfo = this.GetExceptionInfo(ex);
            // The caller's message is the format, with {0} the type name, {1} and {3}
            // ex.ToString() and {2} the stack trace; for example Error("Save failed: {0}", ex)
            // logs "Save failed: System.IO.IOException".
            this.Error(message, new object[]
            {
                exceptionInfo.Type, 
                exceptionInfo.Message, 
                exceptionInfo.StackTrace, 
                exceptionInfo.Formatted
            });
        }

        [NonEvent]
        private AdminEventSource.ExceptionInfo GetExceptionInfo(Exception ex)
        {
            return new AdminEventSource.ExceptionInfo
            {
                Type = ex.GetType().FullName,
                Message = ex.ToString(),
                StackTrace = ex.StackTrace,
                Formatted = ex.ToString()
            };
        }
    }
}
