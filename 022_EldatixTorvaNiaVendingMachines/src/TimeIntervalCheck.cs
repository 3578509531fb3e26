using System;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class TimeIntervalCheck
    {
        private int _currentSec;

        /// <summary>
        /// Returns true once per UTC second divisible by second, and zero throws. A first call at
        /// :00 returns false because the field starts at 0.
        /// </summary>
        public bool IsInSecond(int second)
        {
            if (DateTimeOffset.UtcNow.Second % second == 0)
            {
                if (_currentSec != DateTimeOffset.UtcNow.Second)
                {
                    _currentSec = DateTimeOffset.UtcNow.Second;
                    return true;
                }
            }

            return false;
        }
    }
}
