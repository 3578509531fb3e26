using System;
using System.Net.Mail;

namespace Eldatix.TorvaNia.Infrastructure.Emails
{
    /// <summary>
    /// Checks of e-mail addresses for the services that validate recipients before they send.
    /// </summary>
    public static class EmailHelper
    {
        /// <summary>
        /// True when the address parses as one e-mail address; null, empty or malformed text is invalid.
        /// </summary>
        public static bool IsEmailValid(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            try
            {
                new MailAddress(value);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
