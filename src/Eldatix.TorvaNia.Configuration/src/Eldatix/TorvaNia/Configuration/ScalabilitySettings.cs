/*
 * Binds the Scalability section over a set of tuning defaults for concurrency, delays, timeouts,
 * retries and batch sizes. After binding, Init fills BlobStorageConnectionString from
 * CDStorageSettings when that type reports an Azure store and no value was configured here.
 */
using System;


namespace Eldatix.TorvaNia.Configuration
{
    public class ScalabilitySettings : Settings<ScalabilitySettings>
    {
        private static ScalabilitySettings _settings = new ScalabilitySettings();

        public static ScalabilitySettings Instance => _settings.Get();

        public int ReportingLockDurationInSeconds { get; set; } = 60;

        /// <summary>
        /// Taken from the machine at construction, so a box with 8 logical processors gets 8 unless
        /// configured.
        /// </summary>
        public int ConcurrentSynchronizationCount { get; set; } = Environment.ProcessorCount;

        public int ConcurrentCloudDevicesSynchronizationCount { get; set; } = 4;

        /// <summary>
        /// Twice the processor count, for example 16 on 8 logical processors.
        /// </summary>
        public int ConcurrentCritialRequestCount { get; set; } = Environment.ProcessorCount * 2;

        public int ConnectionsLimitScale { get; set; } = Environment.ProcessorCount;

        public int SignalRTopicCount { get; set; } = 5;

        public int SignalRHealthCheckToleranceInSeconds { get; set; } = 900;

        public int SignalRHealthCheckCloudToleranceInSeconds { get; set; } = 30;

        public int BackgroundProcessingDelayInMinutes { get; set; } = 5;

        public int RunTaskHandlerDelayInSeconds { get; set; } = 60;

        public int SynchronizedEntitiesChangesProcessingDelayInMilliseconds { get; set; } = 10000;

        public int NotifySynchronizationTaskDelayInSeconds { get; set; } = 10;

        public int SynchronizeChangesTaskDelayInSeconds { get; set; } = 5;

        public int RawTransactionTaskDelayInSeconds { get; set; } = 60;

        public int SynchronizationChangesEntitiesCountLimit { get; set; } = 1000;

        public int SynchronizationChangesImagesCountLimit { get; set; } = 10;

        public int FailedSynchronizationRetryDelayInMinutes { get; set; } = 5;

        public bool EnableKeepAlive { get; set; } = true;

        /// <summary>
        /// 0x7530 is 30000 ms, that is, 30 seconds.
        /// </summary>
        public int KeepAliveTimeoutInMilliseconds { get; set; } = 0x7530;

        /// <summary>
        /// 0x3e8 is 1000 ms.
        /// </summary>
        public int KeepAliveIntervalInMillisecond { get; set; } = 0x3e8;

        public int AllowedOnPremiseDeviceSynchronizationDelayInSeconds { get; set; } = 60;

        public int AllowedCloudDeviceSynchronizationDelayInSeconds { get; set; } = 60;

        /// <summary>
        /// 180 seconds.
        /// </summary>
        public int HttpClientDefaultTimeOutInSeconds { get; set; } = 3 * 60;

        public int HttpClientExtendedTimeOutInSeconds { get; set; } = 10 * 60;

        public int HttpClientRetryCount { get; set; } = 3;

        public int HttpClientRetryBackoffPower { get; set; } = 5;

        public int BatchSize { get; set; } = 100;

        public int ReportingPageSize { get; set; } = 100;

        /// <summary>
        /// 0xa is 10 seconds.
        /// </summary>
        public int RawTransactionsSafetyBufferInSeconds { get; set; } = 0xa;

        public int TasksWorkerMaximalNumberOfWorkersPerType { get; set; } = 4;

        /// <summary>
        /// Three minutes, stored as 180 seconds.
        /// </summary>
        public int TasksSchedulerCleanerAllowedDelayInSeconds { get; set; } = (int) TimeSpan.FromMinutes(3.0).TotalSeconds;
    
        /// <summary>
        /// Twelve hours, stored as 43200 seconds.
        /// </summary>
        public int TasksCleanerAllowedDelayInSeconds { get; set; } = (int) TimeSpan.FromHours(12.0).TotalSeconds;

        public int FormRateLimitInSeconds { get; set; } = 30;

        public ScalabilitySettings() : base(sectionName: "Scalability")
        {
        }

        /// <summary>
        /// Runs after binding and before Reloaded. It reads CDStorageSettings.Instance, which can
        /// trigger that type's own first bind at this point.
        /// </summary>
        public override void Init()
        {
            base.Init();

            var cdStorageSettings = CDStorageSettings.Instance;
            // A null anywhere along the chain makes the test false and leaves the property
            // untouched.
            if (cdStorageSettings?.Accounts?.Storage?.Type == "Azure")
            {
                // Example: a configured BlobStorageConnectionString is kept; only a null one takes
                // the CD storage connection string.
                BlobStorageConnectionString = BlobStorageConnectionString ?? cdStorageSettings?.Accounts?.Storage?.ConnectionString;
            }

            SupportScalling = SupportScalling;
        }

        public bool SupportScalling { get; set; }

        public string ServiceBusConnectionString { get; set; }

        public string BlobStorageConnectionString { get; set; }

        public string RedisCacheConnectionString { get; set; }
    }
}
