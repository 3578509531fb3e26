/*
 * Maps SettingsView to the AccessControl.SettingsView table. It applies the shared sync-entity
 * conventions first, then the column rules for login retry, password length, service access,
 * notification and fingerprint settings.
 */
using Eldatix.TorvaNia.Infrastructure.EntityFramework;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using Eldatix.TorvaNia.AccessControl;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    /// <summary>
    /// Map that use for AccessControl Settings table
    /// </summary>
    public class SettingsViewMap : EntityTypeConfiguration<SettingsView>
    {
        /// <summary>
        /// constructor class
        /// </summary>
        public SettingsViewMap()
        {
            this.ConfigureAsSyncEntity();
            Property(x => x.RetryPolicyForLogin).IsRequired();
            Property(x => x.MaxNumberOfLoginAttempts);
            Property(x => x.ResetPeriod);
            Property(x => x.MinPasswordLength);
            // This is optional to match the nullable column added by
            // accessSettings_serviceAccessUntil.
            Property(x => x.ServiceAccessUntil).IsOptional();
            Property(x => x.LockedAccountsNotificationRecipientsInternal).HasMaxLength(4000);
            // Only the Internal string is stored, up to 4000 characters, while this property gets
            // no column of its own.
            Ignore(x => x.LockedAccountsNotificationRecipients);
            Property(x => x.CanUseFingerprintReader);

            ToTable("SettingsView", "AccessControl");
        }
    }
}
