/*
 * Times a block of code. The constructor starts a stopwatch, and Dispose stops it and reports the
 * message with the elapsed time through ManagerEventSource, so an instance is meant to wrap work
 * in a using statement.
 */
using System;
using System.Diagnostics;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Helpers
{
    public class PerformanceLogger : IDisposable
    {
        private readonly string _message;
        private readonly Stopwatch _stopwatch;

        public PerformanceLogger(string message)
        {
            _message = message;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            ManagerEventSource.Log.Performance(_message, _stopwatch.Elapsed);
        }
    }
}
