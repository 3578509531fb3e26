/*
 * Log appender that prints each already formatted line to standard output. It holds no resources,
 * so its sealed Dispose does nothing, and thresholds and formats pass straight to LogAppender.
 */
using System;

namespace Galrito.CompactTalk.Framework.Logging
{
    public class ConsoleAppender : LogAppender
    {
        public ConsoleAppender(Severity threshold, string format) : base(threshold, format) { }
        public ConsoleAppender(Severity threshold) : base(threshold) { }
        public ConsoleAppender(string format) : base(format) { }
        public ConsoleAppender() : base() { }

        public override void writeLog(string text)
        {
            System.Console.WriteLine(text);
        }

        public sealed override void Dispose() { }
    }
}
