namespace TorvaNia.VendingMachines.Adapters.AutoCrib
{
    using System;
    using System.Threading;

    /// <summary>
    /// Started when the rotator motor is unlocked; when it is not stopped within the timeout it asks
    /// for the motor to be locked again.
    /// </summary>
    internal class AutoCribMotorLockTracker : IDisposable
    {
        private readonly TimeSpan _timeout;
        private readonly object _sync = new object();
        private Timer _timer;

        public AutoCribMotorLockTracker(int timeoutMs = 60000)
        {
            _timeout = TimeSpan.FromMilliseconds(timeoutMs);
        }

        public event EventHandler<MotorLockArgs> MotorLockChangeEvent;

        public void Start()
        {
            lock (_sync)
            {
                _timer?.Dispose();
                _timer = new Timer(_ => Elapsed(), null, _timeout, Timeout.InfiniteTimeSpan);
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

        private void Elapsed()
        {
            lock (_sync)
            {
                if (_timer == null)
                {
                    return;
                }

                _timer.Dispose();
                _timer = null;
            }

            MotorLockChangeEvent?.Invoke(this, new MotorLockArgs { ShouldLockMotor = true });
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
