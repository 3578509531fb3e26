using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorvaNia.VendingMachines.Adapters.SignifiToolbox.Frames;

namespace TorvaNia.VendingMachines.Adapters.SignifiToolbox
{
    /// <summary>
    /// Called with all frames received so far for the command and the time of the latest one;
    /// returning true ends the wait.
    /// </summary>
    internal delegate bool CommunicationResponseSubscriber(string[] responses, DateTime timestamp);

    /// <summary>
    /// One text link to a toolbox. A command is written as one frame; the frames that come back
    /// until the wait ends are its responses. Frames arriving while no command waits are raised
    /// through UnhandledDataReceived.
    /// </summary>
    internal abstract class Communication
    {
        private static readonly TimeSpan DefaultLastResponseThreshold = TimeSpan.FromMilliseconds(500);
        private static readonly TimeSpan DefaultMaxResponseWaitTime = TimeSpan.FromSeconds(3);

        private readonly FrameSplitter _splitter = new FrameSplitter();
        private readonly object _sync = new object();
        private List<string> _responses;
        private DateTime _lastResponse;

        public event Action<List<string>> UnhandledDataReceived;

        public string CustomIdentifier { get; set; }

        public abstract bool IsOpen { get; }

        public abstract void Open();

        public abstract void Close();

        protected abstract void Write(string frame);

        /// <summary>
        /// Waits until a frame contains containsResponseThreshold, or no frame came for
        /// lastResponseThreshold after the last one, or maxResponseWaitTime is over.
        /// </summary>
        public string[] SendCommand(string rawCommand, TimeSpan? lastResponseThreshold, string containsResponseThreshold,
            TimeSpan? maxResponseWaitTime, CommunicationRetryContext retryCtx)
        {
            var quiet = lastResponseThreshold ?? DefaultLastResponseThreshold;
            return Send(rawCommand, (responses, timestamp) =>
                (containsResponseThreshold != null && responses.Any(x => x.Contains(containsResponseThreshold)))
                || (responses.Length > 0 && DateTime.UtcNow - timestamp >= quiet),
                maxResponseWaitTime, CancellationToken.None);
        }

        /// <summary>
        /// Waits until the subscriber accepts the frames received, maxResponseWaitTime is over or
        /// the token is cancelled.
        /// </summary>
        public string[] SendCommand(string rawCommand, CommunicationResponseSubscriber responseSubscriber,
            TimeSpan? maxResponseWaitTime, CommunicationRetryContext retryCtx, CancellationToken token)
        {
            var seen = -1;
            return Send(rawCommand, (responses, timestamp) =>
            {
                if (responses.Length == seen)
                    return false;
                seen = responses.Length;
                return responseSubscriber(responses, timestamp);
            }, maxResponseWaitTime, token);
        }

        private string[] Send(string rawCommand, CommunicationResponseSubscriber done, TimeSpan? maxResponseWaitTime, CancellationToken token)
        {
            lock (_sync)
            {
                _responses = new List<string>();
                _lastResponse = DateTime.UtcNow;
            }

            try
            {
                Write(FrameSplitter.Build(rawCommand));
                var end = DateTime.UtcNow + (maxResponseWaitTime ?? DefaultMaxResponseWaitTime);
                while (DateTime.UtcNow < end && !token.IsCancellationRequested)
                {
                    string[] responses;
                    DateTime last;
                    lock (_sync)
                    {
                        responses = _responses.ToArray();
                        last = _lastResponse;
                    }

                    if (done(responses, last))
                        break;
                    Thread.Sleep(20);
                }

                lock (_sync)
                {
                    return _responses.ToArray();
                }
            }
            finally
            {
                lock (_sync)
                {
                    _responses = null;
                }
            }
        }

        /// <summary>
        /// Receives text from the link as it arrives.
        /// </summary>
        protected void OnDataReceived(string text)
        {
            List<string> unhandled = null;
            lock (_sync)
            {
                var frames = _splitter.Add(text);
                if (frames.Count == 0)
                    return;
                if (_responses != null)
                {
                    _responses.AddRange(frames);
                    _lastResponse = DateTime.UtcNow;
                }
                else
                {
                    unhandled = frames;
                }
            }

            if (unhandled != null)
                UnhandledDataReceived?.Invoke(unhandled);
        }
    }
}
