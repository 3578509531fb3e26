namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    using System;
    using System.Threading;
    using Eldatix.TorvaNia.VendingMachines.CrossCutting;

    /// <summary>
    /// While started, reads the door state every interval and reports each change.
    /// </summary>
    internal class AutoCribDoorStatusTracker : IDisposable
    {
        private readonly IDoorStatusSource _source;
        private readonly TimeSpan _interval;
        private readonly object _sync = new object();
        private Timer _timer;
        private bool? _lastClosed;

        public AutoCribDoorStatusTracker(IDoorStatusSource source, int intervalMs = 1000)
        {
            _source = source;
            _interval = TimeSpan.FromMilliseconds(intervalMs);
        }

        public event EventHandler<DoorStatusArgs> DoorStatusChangedEvent;

        public bool IsTracking => _timer != null;

        public void Start()
        {
            lock (_sync)
            {
                if (_timer != null)
                {
                    return;
                }

                _lastClosed = null;
                _timer = new Timer(_ => Check(), null, _interval, _interval);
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

        private void Check()
        {
            if (!Monitor.TryEnter(_sync))
            {
                return;
            }

            try
            {
                if (_timer == null)
                {
                    return;
                }

                var closed = _source.IsDoorClosed();
                if (_lastClosed != closed)
                {
                    _lastClosed = closed;
                    DoorStatusChangedEvent?.Invoke(this, new DoorStatusArgs { DoorIsClosed = closed });
                }
            }
            catch (Exception ex)
            {
                VendingMachinesEventSource.Log.Failure($"AutoCrib door tracking: {ex.Message}");
            }
            finally
            {
                Monitor.Exit(_sync);
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
