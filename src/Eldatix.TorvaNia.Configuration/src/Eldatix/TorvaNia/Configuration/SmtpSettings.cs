/*
 * Carries SMTP connection options and has no Settings base of its own; Port is kept as text and
 * UseSecuredConnection defaults to false.
 */
using Eldatix.TorvaNia.Configuration.Helpers;

namespace Eldatix.TorvaNia.Configuration
{
    public class SmtpSettings
    {
        public string Host { get; set; }
        public string Port { get; set; }

        public string UserName { get; set; }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                // Every assignment, from binding or from code, stores the UnprotectData result, so
                // reading Password never yields the raw configured value.
                _password = ConnectionStringHelper.UnprotectData(value);
            }
        }

        public bool UseSecuredConnection { get; set; }
        private string _password;
    }
}
