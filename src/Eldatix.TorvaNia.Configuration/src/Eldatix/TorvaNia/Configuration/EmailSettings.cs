/*
 * Holds the sender, support addresses and SMTP settings for the "Email" section.
 */
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Configuration
{
    public class EmailSettings : Settings<EmailSettings>
    {
        public string From { get; set; }

        public IDictionary<string, string> SupportEmails { get; set; }

        public SmtpSettings Smtp { get; set; }

        public EmailSettings() : base("Email", null, true) { }

        private static EmailSettings _settings = new EmailSettings();
        /// <summary>
        /// Must stay below _settings, because static initializers run in text order; moving it up
        /// would call Get on null.
        /// </summary>
        public static EmailSettings LocalInstance = _settings.Get();
    }
}
