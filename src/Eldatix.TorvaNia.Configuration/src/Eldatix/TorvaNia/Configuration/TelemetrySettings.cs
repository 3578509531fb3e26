/*
 * Plain holder for telemetry sinks, with defaults for service, environment and sample rate.
 * Version reads ApplicationConfiguration.GetApplicationVersion on every access.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class TelemetrySettings
    {
        public string Service { get; set; } = "selvovel";

        public string Env { get; set; } = "dev";

        public string Version => ApplicationConfiguration.GetApplicationVersion();

        public int SampleRate { get; set; } = 100;

        public DatadogSinkSettings Datadog { get; set; }

        public AppInsightsSinkSettings ApplicationInsights { get; set; } 
    }
}
