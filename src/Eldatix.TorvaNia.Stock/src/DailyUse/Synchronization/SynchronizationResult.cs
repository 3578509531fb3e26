/*
 * Reports whether a synchronization failed or was canceled and, optionally, parameters for the
 * next one.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Synchronization
{
    public class SynchronizationResult
    {
        public bool IsFailed { get; set; }

        public bool IsCanceled { get; set; }

        public NextSynchronizationParameters NextSynchronization { get; set; }
    }
}
