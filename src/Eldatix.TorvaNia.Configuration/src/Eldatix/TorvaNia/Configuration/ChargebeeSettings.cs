/*
 * Holds the Chargebee base URI, API key and event-check interval under the "Chargebee" section
 * name; the interval is 0 until assigned.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public sealed class ChargebeeSettings : Settings<ChargebeeSettings>
    {
        public static ChargebeeSettings Instance => _settings.Get();
        public string BaseUri { get; set; }
        public string ApiKey { get; set; }
        public int CheckEventsIntervalSeconds { get; set; }

        public ChargebeeSettings() : base("Chargebee", null, true) { }

        /// <summary>
        /// Only forwards to base.Init and adds no steps.
        /// </summary>
        public override void Init()
        {
            base.Init();
        }

        private static ChargebeeSettings _settings = new ChargebeeSettings();
    }
}
