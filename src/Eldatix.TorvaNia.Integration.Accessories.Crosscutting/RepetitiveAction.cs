using System;
using System.Threading;

namespace Eldatix.TorvaNia.Integration.Accessories.Crosscutting
{
    /// <summary>
    /// Runs an action at once and then after every interval, between Start and Stop. A run that
    /// throws is logged and the next one still comes; runs never overlap.
    /// </summary>
    public sealed class RepetitiveAction : IDisposable
    {
        private readonly Action _action;
        private readonly TimeSpan _interval;
        private readonly object _sync = new object();
        private Timer _timer;

        public RepetitiveAction(Action action, TimeSpan interval)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
            _interval = interval;
        }

        public void Start()
        {
            lock (_sync)
            {
                if (_timer == null)
                {
                    _timer = new Timer(Run, null, TimeSpan.Zero, Timeout.InfiniteTimeSpan);
                }
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        public void Dispose() => Stop();

        private void Run(object state)
        {
            try
            {
                _action();
            }
            catch (Exception exception)
            {
                AccessoriesIntegrationEventSource.Log.Failure(exception);
            }

            lock (_sync)
            {
                _timer?.Change(_interval, Timeout.InfiniteTimeSpan);
            }
        }
    }
}
