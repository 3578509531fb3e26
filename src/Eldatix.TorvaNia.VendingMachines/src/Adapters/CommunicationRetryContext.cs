using System;

namespace TorvaNia.VendingMachines.Adapters
{
    public class CommunicationRetryContext
    {
        /// <summary>
        /// Seconds to wait before successive retries: 1, 3, 8, 15 and 15.
        /// </summary>
        private readonly int[] delays = { 1, 3, 8, 15, 15 };
        private int _delayIndex = 0;

        public int Attempt { get; set; }

        public Exception Exception { get; set; }

        public TimeSpan NextDelay()
        {
            // After the fifth call this always returns zero.
            if (_delayIndex > (delays.Length - 1))
                return TimeSpan.Zero;

            return TimeSpan.FromSeconds(delays[_delayIndex++]);
        }
    }
}
