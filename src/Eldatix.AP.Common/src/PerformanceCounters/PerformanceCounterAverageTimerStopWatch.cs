/*
 * Measures elapsed high-resolution counter ticks by reading the Windows QueryPerformanceCounter at
 * construction and again in Stop.
 */
using System.Runtime.InteropServices;

namespace Eldatix.AP.Common.PerformanceCounters
{
    public class PerformanceCounterAverageTimerStopWatch
    {
        private long startTime, endTime;

        public PerformanceCounterAverageTimerStopWatch()
        {
            QueryPerformanceCounter(ref startTime);
            endTime = 0;
        }

        public long Stop()
        {
            QueryPerformanceCounter(ref endTime);
            // The result is in counter ticks, not time units. Each Stop call measures from
            // construction, not from the previous Stop.
            return endTime - startTime;
        }

        [DllImport("Kernel32.dll")]
        public static extern void QueryPerformanceCounter(
            ref long ticks);
    }
}
