/*
 * Holds Application Insights endpoints, credentials and per-area tracking switches under the
 * "ApplicationInsights" section name. FrontEndApplicationConfiguration copies the key, endpoints
 * and connection string from this instance when it is constructed.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class ApplicationInsightsSettings : Settings<ApplicationInsightsSettings>
    {
        public static ApplicationInsightsSettings Instance => _settings.Get();

        /// <summary>
        /// These endpoint defaults apply until something assigns other values.
        /// </summary>
        public string IngestionEndpoint { get; set; } = "https://westeurope-2.in.applicationinsights.azure.com/";

        public string LiveEndpoint { get; set; } = "https://westeurope.livediagnostics.monitor.azure.com/";

        public string Key { get; set; }

        public string ConnectionString { get; set; }

        public bool TrackIncomingRequests { get; set; }
        public bool TrackOutgoingRequests { get; set; }
        public bool TrackBackgroundTasks { get; set; }
        public bool TrackSynchronization { get; set; }
        public bool TrackDependencies { get; set; }
        public bool TrackSqlCommands { get; set; }
        public bool TrackCosmosDbCommands { get; set; }

        /// <summary>
        /// Either a non-empty Key or a non-empty ConnectionString counts as configured.
        /// </summary>
        public bool IsConfigured => !string.IsNullOrEmpty(Key) || !string.IsNullOrEmpty(ConnectionString);

        /// <summary>
        /// All Track flags default to false, so this stays false until the service is configured
        /// and at least one flag is switched on.
        /// </summary>
        public bool IsAnyEnabled => IsConfigured && (TrackIncomingRequests || TrackOutgoingRequests || TrackBackgroundTasks || TrackDependencies || TrackSynchronization || TrackSqlCommands || TrackCosmosDbCommands);

        public ApplicationInsightsSettings() : base("ApplicationInsights", null, true) {}

        private static ApplicationInsightsSettings _settings = new ApplicationInsightsSettings();
    }
}
