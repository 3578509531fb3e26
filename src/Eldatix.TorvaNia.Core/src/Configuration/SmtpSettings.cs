/*
 * Holds SMTP connection values; a Password assigned with the "base64;" prefix is decrypted as it
 * is set, so the getter returns plain text.
 */
using Eldatix.TorvaNia.Configuration.Helpers;

namespace Eldatix.TorvaNia.Configuration
{
    public class SmtpSettings
    {
        private string _password;

        public string Host { get; set; }
        public string Port { get; set; }
        public string UserName { get; set; }
        public string Password
        {
            get => _password;
            set => _password = ConnectionStringHelper.UnprotectData(value);
        }
        public bool UseSecuredConnection { get; set; }
    }
}
