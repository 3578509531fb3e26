// Stand-in for EnterpriseLibrary.SemanticLogging (not the real library): only the members this program calls.
using System;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks
{
    internal sealed class ConsoleSink : IObserver<EventEntry>
    {
        private static readonly object ConsoleLock = new object();
        private readonly IEventTextFormatter _formatter;
        private readonly IConsoleColorMapper _colorMapper;

        public ConsoleSink(IEventTextFormatter formatter, IConsoleColorMapper colorMapper)
        {
            if (formatter == null) throw new ArgumentNullException(nameof(formatter));

            _formatter = formatter;
            _colorMapper = colorMapper;
        }

        public void OnNext(EventEntry value)
        {
            string text;
            using (var writer = new StringWriter())
            {
                _formatter.WriteEvent(value, writer);
                text = writer.ToString();
            }

            var color = _colorMapper?.Map(value.Schema.Level);
            lock (ConsoleLock)
            {
                if (color.HasValue)
                {
                    Console.ForegroundColor = color.Value;
                }
                Console.Out.Write(text);
                Console.Out.Flush();
                if (color.HasValue)
                {
                    Console.ResetColor();
                }
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }
}
