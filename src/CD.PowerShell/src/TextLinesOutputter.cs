/*
 * Buffers message fragments and hands the callback only whole lines, splitting on '\n' and
 * trimming '\r' from each line. After each Add, every complete line in the buffer is sent and any
 * unfinished last fragment is kept for the next call. Flush sends whatever remains, even if the
 * last line is incomplete.
 */
using Eldatix.CD.PowerShell.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Eldatix.CD.PowerShell
{
    internal class TextLinesOutputter : IMessageOutputter
    {
        private bool _isBufferEmpty;
        private bool _lineFinished;
        private readonly StringBuilder _buffer;
        private readonly Action<string> _onLineAdded;

        public TextLinesOutputter(Action<string> onLineAdded)
        {
            _onLineAdded = onLineAdded;
            _buffer = new StringBuilder();
            _isBufferEmpty = true;
        }

        public void Add(string message, bool lineFinished)
        {
            AddToBuffer(message, lineFinished);
            Flush(false);
        }

        public void Flush()
        {
            Flush(true);
        }

        private void Flush(bool finalize)
        {
            if (_isBufferEmpty)
                return;

            var lines = _buffer.ToString()
                .Split('\n')
                .Select(x => x.Trim('\r'))
                .ToArray();

            // For a buffer of "a\r\nb\r\n", the split gives a, b and an empty last item, so
            // endsWithBreak is true, the empty item is removed, and a and b are sent.
            var endsWithBreak = lines.Length > 1 && lines.Last() == "";
            // A single empty item is kept when the line was finished, so WriteLine() with nothing
            // buffered still sends one empty line.
            if ((!_lineFinished || endsWithBreak) && lines.LastOrDefault() == "")
                lines = lines.Take(lines.Length - 1).ToArray();

            if (finalize || endsWithBreak || IsLastLineCompleted(lines))
            {
                ProcessLines(lines);
                ResetBuffer();
                return;
            }

            // Otherwise the last fragment is still open: every earlier line is sent and the
            // fragment is put back unfinished. For example, "a\nb" added with lineFinished false
            // sends a and keeps b.
            int movingCount = lines.Length;
            var movedLine = lines[movingCount - 1];
            ProcessLines(lines.Take(movingCount - 1));

            ResetBuffer();
            AddToBuffer(movedLine, false);
        }

        private void AddToBuffer(string message, bool lineFinished)
        {
            _buffer.Append(message);
            _lineFinished = lineFinished;
            _isBufferEmpty = false;
        }

        private void ResetBuffer()
        {
            _buffer.Remove(0, _buffer.Length);
            _isBufferEmpty = true;
        }

        private void ProcessLines(IEnumerable<string> lines)
        {
            foreach (var line in lines)
                _onLineAdded(line);
        }

        /// <summary>
        /// True when there are no lines, when the last Add finished the line, or when the last item
        /// is empty.
        /// </summary>
        private bool IsLastLineCompleted(string[] lines)
        {
            if (lines.Length == 0)
                return true;

            if (_lineFinished)
                return true;

            return lines.Last() == string.Empty;
        }
    }
}
