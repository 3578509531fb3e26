/*
 * Hands each formatted log line to a caller-supplied WriteLogDelegate, so code outside the logging
 * package decides where the text goes. The delegate is stored at construction, and nothing is
 * released on Dispose.
 */
namespace Galrito.CompactTalk.Framework.Logging
{
    public class DelegateAppender : LogAppender
    {
        private WriteLogDelegate writeLogDelegate;

        public DelegateAppender(Severity threshold, WriteLogDelegate writeLogDelegate, string format) : base(threshold, format) {
            this.writeLogDelegate = writeLogDelegate;
        }
        public DelegateAppender(Severity threshold, WriteLogDelegate writeLogDelegate)
            : this(threshold, writeLogDelegate, DEFAULT_FORMAT)
        {
        }
        public override void Dispose() { }

        public override void writeLog(string text)
        {
            writeLogDelegate(text);
        }
    }
}
