/*
 * Sends each formatted line to the System.Diagnostics Trace listeners. The constructors without a
 * threshold default to Severity.Debug rather than the base class's Info, and Dispose releases
 * nothing.
 */
using System.Diagnostics;

namespace Galrito.CompactTalk.Framework.Logging
{
    public class DebugAppender : LogAppender
    {
        public DebugAppender(Severity threshold, string format) : base(threshold, format) { }
        public DebugAppender(Severity threshold) : base(threshold) { }
        public DebugAppender(string format) : base(Severity.Debug, format) { }
        public DebugAppender() : base(Severity.Debug) { }

        public override void writeLog(string text)
        {
            Trace.WriteLine(text); 
        }

        public override void Dispose() { }
    }
}
