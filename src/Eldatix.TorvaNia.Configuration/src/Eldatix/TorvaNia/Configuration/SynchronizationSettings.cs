
/*
 * Binds the Synchronization section over defaults for synchronization periods and deltas,
 * dynamic-synchronization limits and page sizes.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class SynchronizationSettings : Settings<SynchronizationSettings>
    {
        private static SynchronizationSettings _settings = new SynchronizationSettings();

        public static SynchronizationSettings Instance => _settings.Get();

        public int DefaultSynchronizationPeriodInMilliseconds { get; set; } = 21600000; // 6hs
        public int DefaultSynchronizationDeltaInMilliseconds { get; set; } = 900000; // 15 minutes

        public int SynchronizationDeltaMultiplicator { get; set; } = 3;

        /// <summary>
        /// Defaults to true, so configuration must set false explicitly to turn it off.
        /// </summary>
        public bool FullSynchronizationIncludesPicks { get; set; } = true;

        public int EntityLastChangeModifiedDelayInMilliseconds { get; set; } = 1000;

        /// <summary>
        /// These three are public fields, not properties, so the binder never sets them and they
        /// keep 60, 15 and 3.
        /// </summary>
        public int DynamicSynchronizationHeartbeatDelayLimitInMinutes = 60;
        public int DynamicSynchronizationDelayLimitInMinutes = 15;
        public int MaxFailedDynamicSynchronizationCount = 3;

        public int MaxPageSize { get; set; } = 30000;
        public int MaxImagesPageSize { get; set; } = 500;
        public int MaxMatchingItemsPageSize { get; set; } = 10000;

        public SynchronizationSettings() : base(sectionName: "Synchronization")
        {
        }

        public bool DoNotMigrateToDynamicSynchronization { get; set; }
        
        /// <summary>
        /// Zero unless configured.
        /// </summary>
        public int SynchronizeChangesOverlapInMilliseconds { get; set; }

        /// <summary>
        /// Null unless configured.
        /// </summary>
        public string[] DevicesForcedUpdate { get; set; }
    }
}
