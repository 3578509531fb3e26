/*
 * Maps the access-control settings view for synchronization. The constructor passes the storage
 * service and validator to the base class under the fixed name "AccessControlSettingsView", not
 * under the name of the type, and then lists the settings properties that take part in the
 * exchange.
 */
using System;
using Eldatix.TorvaNia.AccessControl.DailyUse;
using Eldatix.TorvaNia.Domain.Services.Validation;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Settings
{
    public class AccessControlSettingsViewEntityConfiguration : SynchronizationEntityConfiguration<SettingsView>
    {
        public AccessControlSettingsViewEntityConfiguration(Domain.Services.Contracts.IDataTransferStorage<SettingsView> service, IEntityValidationService<SettingsView> validator)
            : base(service, validator, "AccessControlSettingsView")
        {
            HasProperty(x => x.RetryPolicyForLogin);
            HasProperty(x => x.ResetPeriod);
            HasProperty(x => x.MaxNumberOfLoginAttempts);
            HasProperty(x => x.LockedAccountsNotificationRecipientsInternal);
            HasProperty(x => x.MinPasswordLength);
            HasProperty(x => x.ServiceAccessUntil);
            // Only this property carries AddedFromVersion, here version 1.59.0.5013, while the six
            // properties above it have no version bound.
            HasProperty(x => x.CanUseFingerprintReader).AddedFromVersion(new Version(1, 59, 0, 5013));
        }
    }
}
