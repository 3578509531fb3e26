/*
 * Plain holder for the Datadog sink. By default it is enabled, with a preset site, a replay sample
 * rate of 100 and the "mask" privacy level; ApplicationId and ClientToken start null.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class DatadogSinkSettings
    {
        public bool Enabled { get; set; } = true;

        public string ApplicationId { get; set; }

        public string ClientToken { get; set; }

        public string Site { get; set; } = "datadoghq.eu";

        public int SessionReplaySampleRate { get; set; } = 100;

        public string DefaultPrivacyLevel { get; set; } = "mask";

        public bool EnablePrivacyForActionName { get; set; } = true;
    }
}
