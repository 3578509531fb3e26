using System;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class TimeIntervalCheck
    {
        private long _lastUnixSec;

        /// <summary>
        /// Returns true once per UTC second divisible by second, and zero throws.
        /// </summary>
        public bool IsInSecond(int second)
        {
            var now = DateTimeOffset.UtcNow;
            if (now.Second % second == 0)
            {
                long unixSec = now.ToUnixTimeSeconds();
                if (_lastUnixSec != unixSec)
                {
                    _lastUnixSec = unixSec;
                    return true;
                }
            }

            return false;
        }
    }
}
