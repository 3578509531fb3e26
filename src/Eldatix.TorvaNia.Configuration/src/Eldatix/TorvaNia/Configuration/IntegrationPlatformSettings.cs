/*
 * Holds the integration platform base URI, API key and emulator switch under the
 * "IntegrationPlatform" section name; the switch is false until set.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public sealed class IntegrationPlatformSettings : Settings<IntegrationPlatformSettings>
    {
        public static IntegrationPlatformSettings Instance => _settings.Get();
        public string BaseUri { get; set; }
        public string ApiKey { get; set; }
		public bool IsEmulatorEnabled { get; set; }

        public IntegrationPlatformSettings() : base("IntegrationPlatform", null, true) { }

        private static IntegrationPlatformSettings _settings = new IntegrationPlatformSettings();
    }
}
