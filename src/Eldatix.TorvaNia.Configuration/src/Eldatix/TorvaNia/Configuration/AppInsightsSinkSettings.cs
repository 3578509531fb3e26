/*
 * Plain holder for one Application Insights telemetry sink; Enabled and EnableActionTracking start
 * true, and the string fields start null.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class AppInsightsSinkSettings
    {
        public bool Enabled { get; set; } = true;

        public string ConnectionString { get; set; }

        public string InstrumentationKey { get; set; }

        public string IngestionEndpoint { get; set; }

        public string LiveEndpoint { get; set; }

        public bool EnableActionTracking { get; set; } = true;
    }
}
