using System;
using System.IO;
using System.Text;

namespace Eldatix.TorvaNia.Notifications.Client
{
    /// <summary>
    /// Represents a writer that can write a sequential series of characters and forwards each line to a log delegate.
    /// </summary>
    public class HubTraceWriter : TextWriter
    {
        public override Encoding Encoding { get { return Encoding.UTF8; }}

        private readonly Action<string> _logWriteMessageDelegate;
        private readonly StringBuilder _builder = new StringBuilder();
        /// <summary>
        /// Count of consecutive characters matched so far against CoreNewLine.
        /// </summary>
        private int _newLineIndicatorIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubTraceWriter"/> class with the action to write a log entry.
        /// </summary>
        /// <param name="logWriteMessageDelegate">Delegate to log</param>
        public HubTraceWriter(Action<string> logWriteMessageDelegate)
        {
            _logWriteMessageDelegate = logWriteMessageDelegate;
        }

        /// <summary>
        /// Writes a string followed by a line terminator to the text string or stream.
        /// </summary>
        /// <param name="value">The string to write. If value is null, only the line terminator is written. </param>
        /// <exception cref="ObjectDisposedException">The <see cref="TextWriter"/> is disposed. </exception>
        /// <exception cref="IOException"> An I/O error occurs. </exception>
        public override void WriteLine(string value)
        {
            // Pending partial text is flushed first so lines reach the delegate in write order.
            // The value is passed as given, including null.
            Flush();
            _logWriteMessageDelegate.Invoke(value);
        }

        /// <summary>
        /// Writes a line terminator to the text string or stream.
        /// The default line terminator is a carriage return followed by a line feed ("\r\n"),
        /// but this value can be changed using the <see cref="TextWriter.NewLine"/> property.
        /// </summary>
        /// <exception cref="T:System.ObjectDisposedException">The <see cref="TextWriter"/> is disposed. </exception>
        /// <exception cref="T:System.IO.IOException">An I/O error occurred. </exception>
        public override void WriteLine()
        {
            // Emits no line of its own, only any buffered text.
            Flush();
        }

        /// <summary>
        /// Writes a character to the text string or stream.
        /// </summary>
        /// <param name="value">The character to write to the text stream. </param>
        /// <exception cref="ObjectDisposedException">The <see cref="TextWriter"/> is closed or disposed. </exception>
        /// <exception cref="IOException">An I/O error occurred. </exception>
        public override void Write(char value)
        {
            // By default the other TextWriter.Write overloads funnel into this one, so every
            // character is scanned for the terminator.
            _builder.Append(value);
            CheckFlushCharTrigger(value);
        }

        /// <summary>
        /// Clears all buffers for the current writer and causes any buffered data to be written to the underlying device.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The <see cref="TextWriter"/> is closed or disposed. </exception>
        /// <exception cref="IOException">An I/O error occurred. </exception>
        public override void Flush()
        {
            // ReadLine splits on "\r", "\n" or "\r\n" and drops the terminators. For example,
            // "a\r\nb" gives two calls, "a" and "b". An empty buffer produces no call.
            if (_builder.Length > 0)
            {
                using (var strReader = new StringReader(_builder.ToString()))
                {
                    string line;
                    while ((line = strReader.ReadLine()) != null)
                    {
                        _logWriteMessageDelegate.Invoke(line);
                    }
                }

                _builder.Clear();
            }
        }

        private void CheckFlushCharTrigger(char value)
        {
            // With CoreNewLine "\r\n", a '\r' raises the index to 1 and a following '\n' raises it
            // to 2. Any other character resets it to 0.
            if (CoreNewLine.Length != 0 && value == CoreNewLine[_newLineIndicatorIndex])
            {
                _newLineIndicatorIndex++;
            }
            else
            {
                _newLineIndicatorIndex = 0;
            }

            // A full terminator has been seen, so the buffered line is emitted.
            if (CoreNewLine.Length == _newLineIndicatorIndex)
            {
                Flush();
                _newLineIndicatorIndex = 0;
            }
        }
    }
}
