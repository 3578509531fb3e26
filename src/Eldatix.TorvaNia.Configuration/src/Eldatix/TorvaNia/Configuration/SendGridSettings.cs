/*
 * Binds the SendGrid section once, at type initialization.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class SendGridSettings : Settings<SendGridSettings>
    {
        public SendGridSettings() : base("SendGrid")
        {

        }

        public string ApiKey { get; set; }

        public string BaseUrl { get; set; }

        private static readonly SendGridSettings _settings = new SendGridSettings();

        /// <summary>
        /// A static field, not a property, so it holds the object bound at type initialization and
        /// does not follow later reloads. It needs _settings declared above it, because static
        /// initializers run in textual order.
        /// </summary>
        public static SendGridSettings Instance = _settings.Get();
    }
}
