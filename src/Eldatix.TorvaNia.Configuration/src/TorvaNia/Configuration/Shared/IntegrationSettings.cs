/*
 * Holds allow lists for email, FTP, B2B and web service targets under the "Integration" section
 * name; the lists are null until set. The ERP sending safety buffer defaults to 30 seconds.
 */
using Eldatix.TorvaNia.Configuration;

namespace TorvaNia.Configuration.Shared
{
    public class IntegrationSettings : Settings<IntegrationSettings>
    {
        public static IntegrationSettings Instance => _settings.Get();

        public int ERPSendingSafetyBufferInSeconds { get; set; } = 30;

        public IntegrationSettings() : base("Integration", null, true) { }

        public string[] AllowedEmails { get; set; }

        public string[] AllowedFtps { get; set; }

        public string[] AllowedB2Bs { get; set; }

        public string[] AllowedWebservices { get; set; }

        private static IntegrationSettings _settings = new IntegrationSettings();
    }
}
