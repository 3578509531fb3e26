/*
 * Raises WriteLogEvent with each formatted line so that any number of subscribers can receive log
 * output; when there are no subscribers, the line is dropped.
 */
namespace Galrito.CompactTalk.Framework.Logging
{
    public class EventAppender : LogAppender
    {
        public event WriteLogEvent WriteLogEvent;

        public EventAppender(Severity threshold, string format) : base(threshold, format) { }
        public EventAppender(Severity threshold) : this(threshold, DEFAULT_FORMAT) { }
        public override void Dispose() { }

        public override void writeLog(string text)
        {
            if (WriteLogEvent != null)
            {
                WriteLogEvent(text);
            }
        }
    }
}
