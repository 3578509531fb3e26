/*
 * Holds connection details for the polls service under the "Polls" section name. The HTTP client
 * timeout defaults to 20 seconds and SupportedVersion to 0.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class PollsSettings : Settings<PollsSettings>
    {
        public static PollsSettings Instance => _settings.Get();
        public int HttpClientDefaultTimeOutInSeconds { get; set; } = 20;

        public PollsSettings() : base("Polls", null, true) { }

        public string BaseAddress { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Application { get; set; }
        public int SupportedVersion { get; set; }

        private static PollsSettings _settings = new PollsSettings();
    }
}
