/*
 * Diagnostic event source, named TorvaNia-TableLog-Events, through which the storage listener and
 * the table client report their own progress and failures. Failure is written at error level
 * inside a wrapping message, and Info at informational level with the text unchanged.
 */
using System;
using System.Diagnostics.Tracing;

namespace TorvaNia.Infrastructure.Logging
{
    public class TableLogEventSource : EventSource
    {
        static readonly Lazy<TableLogEventSource> Instance = new Lazy<TableLogEventSource>(() => { return new TableLogEventSource(); }, true);

        public TableLogEventSource() : base("TorvaNia-TableLog-Events")
        {
        }

        /// <summary>
        /// The override is empty, so the base EventSource cleanup never runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Singleton event source
        /// </summary>
        public static TableLogEventSource Log
        {
            get
            {
                return Instance.Value;
            }
        }

        [Event(1, Message = "Table storage failure with message: {0}.", Level = EventLevel.Error)]
        public void Failure(string message)
        {
            this.WriteEvent(1, message);
        }

        [Event(2, Message = "{0}", Level = EventLevel.Informational)]
        public void Info(string message)
        {
            this.WriteEvent(2, message);
        }
    }
}
