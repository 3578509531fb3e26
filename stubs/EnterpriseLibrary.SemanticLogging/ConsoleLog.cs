// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    public static class ConsoleLog
    {
        /// <summary>
        /// Writes each event to the console through the formatter, in the colour the mapper gives
        /// its level. Disposing the result stops the writing.
        /// </summary>
        public static IDisposable LogToConsole(this IObservable<EventEntry> eventStream, IEventTextFormatter formatter,
            IConsoleColorMapper colorMapper = null)
        {
            if (eventStream == null) throw new ArgumentNullException(nameof(eventStream));

            return eventStream.Subscribe(new ConsoleSink(formatter, colorMapper));
        }
    }
}
