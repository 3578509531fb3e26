/*
 * Forwards each message fragment to the callback as soon as it arrives, then makes a separate
 * Environment.NewLine call when the line is finished; nothing is buffered.
 */
using Eldatix.CD.PowerShell.Interfaces;
using System;

namespace Eldatix.CD.PowerShell
{
    internal class PlainTextOutputter : IMessageOutputter
    {
        private readonly Action<string> _onMessageAdded;

        public PlainTextOutputter(Action<string> onMessageAdded)
        {
            _onMessageAdded = onMessageAdded;
        }

        public void Add(string message, bool lineFinished)
        {
            _onMessageAdded(message);

            if (lineFinished)
                _onMessageAdded(Environment.NewLine);
        }

        public void Flush()
        {
        }
    }
}
