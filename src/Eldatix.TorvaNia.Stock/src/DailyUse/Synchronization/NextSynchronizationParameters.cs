/*
 * Holds the delay before the next synchronization and a retry counter; both stay settable after
 * construction.
 */
using System;

namespace Eldatix.TorvaNia.Stock.DailyUse.Synchronization
{
    public class NextSynchronizationParameters
    {
        public NextSynchronizationParameters(TimeSpan delay, int retryCounter)
        {
            RetryCounter = retryCounter;
            Delay = delay;
        }

        public int RetryCounter { get; set; }

        public TimeSpan Delay { get; set; }
    }
}
