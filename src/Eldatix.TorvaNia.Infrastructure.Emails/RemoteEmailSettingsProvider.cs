using System;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;

namespace Eldatix.TorvaNia.Infrastructure.Emails
{
    /// <summary>
    /// Hands out the e-mail settings (sender, support addresses, SMTP server) of the place that sends
    /// the e-mails.
    /// </summary>
    public sealed class RemoteEmailSettingsProvider : IRemoteEmailSettingsProvider
    {
        /// <summary>
        /// The administration's e-mail settings: the "Email" section of its configuration.
        /// </summary>
        public static readonly RemoteEmailSettingsProvider AdministrationEmailSettingsProvider =
            new RemoteEmailSettingsProvider(() => Task.FromResult(EmailSettings.LocalInstance));

        private readonly Func<Task<EmailSettings>> _getSettings;

        public RemoteEmailSettingsProvider(Func<Task<EmailSettings>> getSettings)
        {
            _getSettings = getSettings;
        }

        public Task<EmailSettings> GetEmailSettingsAsync() => _getSettings();
    }
}
