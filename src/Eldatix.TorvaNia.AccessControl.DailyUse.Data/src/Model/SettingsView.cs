using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
    /// <summary>
    /// The daily-use copy of the access-control security settings (table AccessControl.SettingsView).
    /// </summary>
    public class SettingsView : Entity
    {
        public bool RetryPolicyForLogin { get; set; }

        public int? MaxNumberOfLoginAttempts { get; set; }

        /// <summary>
        /// Minutes a locked account stays locked.
        /// </summary>
        public int? ResetPeriod { get; set; }

        public int? MinPasswordLength { get; set; }

        public DateTimeOffset? ServiceAccessUntil { get; set; }

        /// <summary>
        /// The stored form of LockedAccountsNotificationRecipients: addresses separated by ';'.
        /// </summary>
        public string LockedAccountsNotificationRecipientsInternal { get; set; }

        public IEnumerable<string> LockedAccountsNotificationRecipients
        {
            get => (LockedAccountsNotificationRecipientsInternal ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            set => LockedAccountsNotificationRecipientsInternal = value == null ? null : string.Join(";", value);
        }

        public bool CanUseFingerprintReader { get; set; }
    }
}
