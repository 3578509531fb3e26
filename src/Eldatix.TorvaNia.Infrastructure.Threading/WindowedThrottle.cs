using System;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.Threading
{
    /// <summary>
    /// Turns the signals that arrive within one window into one call: the first signal opens the
    /// window, and when the window ends the action runs once, with the value of the last signal.
    /// A signal after that opens the next window.
    /// </summary>
    public sealed class WindowedThrottle<T>
    {
        private readonly TimeSpan _window;
        private readonly Action<T> _action;
        private readonly object _lock = new object();
        private bool _isOpen;
        private T _value;

        public WindowedThrottle(TimeSpan window, Action<T> action)
        {
            _window = window;
            _action = action;
        }

        public void Signal(T value)
        {
            lock (_lock)
            {
                _value = value;
                if (_isOpen)
                {
                    return;
                }

                _isOpen = true;
            }

            Task.Delay(_window).ContinueWith(_ => Close());
        }

        private void Close()
        {
            T value;
            lock (_lock)
            {
                value = _value;
                _value = default(T);
                _isOpen = false;
            }

            _action(value);
        }
    }
}
