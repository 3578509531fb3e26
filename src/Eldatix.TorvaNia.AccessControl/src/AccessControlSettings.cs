/*
 * Defines the access-control settings group as a SettingGroup subclass with typed, nullable
 * properties for password length, login retry and lockout, service access expiry and SAML sign-in.
 * Each getter and setter hands its work to a typed accessor of the base class. It passes the
 * property name as the setting key, together with a static default SettingValue. Every default
 * carries that same key, this group's id and a data-type name from SettingValueDataType, so each
 * value is bound to this group. An instance is either built empty or wrapped around an existing
 * SettingGroup and its values through the base constructor.
 */
using Eldatix.TorvaNia.Settings;
using Eldatix.TorvaNia.Settings.Contracts;
using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.AccessControl
{
    /// <summary>
    /// Both constructors yield the same identity, because Id does not depend on any stored state.
    /// </summary>
    public class AccessControlSettings : SettingGroup
    {
        public AccessControlSettings()
        { }

        /// <summary>
        /// Id is pinned to the constant: the getter always returns SettingGroupId and the setter
        /// discards whatever is assigned, so no caller or serializer writing Id can change the
        /// group identity.
        /// </summary>
        public override string Id
        {
            get
            {
                return SettingGroupId;
            }
            set
            { }
        }

        /// <summary>
        /// Wraps an existing group and its stored values; both arguments go unchanged to the base
        /// constructor, and the property accessors below then read from and write to what the base
        /// holds.
        /// </summary>
        public AccessControlSettings(SettingGroup settingGroup, IEnumerable<SettingValue> settingValues) : base(settingGroup, settingValues)
        {
        }

        /// <summary>
        /// These numbers feed the default records below: MinPasswordLengthInitialValue 6 becomes
        /// the text "6" through Convert.ToString, and MaxNumberLoginAttemptsInitialValue 0 becomes
        /// "0" through int.ToString.
        /// </summary>
        public const int MinPasswordLengthInitialValue = 6;
        public const int MaxNumberLoginAttemptsInitialValue = 0;
        /// <summary>
        /// Used both as Id and as the SettingGroupId of every default record, so changing it moves
        /// all these settings under a different group key.
        /// </summary>
        public const string SettingGroupId = "AccessControlSettings";

        /// <summary>
        /// The default records are static and shared by all instances; each Id is the nameof of the
        /// property it backs, so renaming a property also renames its setting key.
        /// </summary>
        private static readonly SettingValue MinPasswordLengthDefaultValue = new SettingValue()
        {
            Id = nameof(MinPasswordLength),
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(MinPasswordLengthInitialValue),
            DataType = SettingValueDataType.Int32.ToString()
        };

        private static readonly SettingValue RetryPolicyForLoginDefaultValue = new SettingValue
        {
            Id = nameof(RetryPolicyForLogin),
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = SettingValueDataType.Boolean.ToString()
        };

        /// <summary>
        /// Declared with the NullableInt32 data type, while MinPasswordLength's default is declared
        /// Int32, although both properties are int?.
        /// </summary>
        private static readonly SettingValue MaxNumberOfLoginAttemptsDefaultValue = new SettingValue
        {
            Id = nameof(MaxNumberOfLoginAttempts),
            SettingGroupId = SettingGroupId,
            Value = MaxNumberLoginAttemptsInitialValue.ToString(),
            DataType = SettingValueDataType.NullableInt32.ToString()
        };

        private static readonly SettingValue ResetPeriodDefaultValue = new SettingValue
        {
            Id = nameof(ResetPeriod),
            SettingGroupId = SettingGroupId,
            Value = string.Empty,
            DataType = SettingValueDataType.NullableInt32.ToString()
        };

        private static readonly SettingValue LockedAccountsNotificationRecipientsDefaultValue = new SettingValue
        {
            Id = nameof(LockedAccountsNotificationRecipients),
            SettingGroupId = SettingGroupId,
            Value = string.Empty,
            DataType = SettingValueDataType.String.ToString()
        };

        /// <summary>
        /// The ServiceAccessUntil and SAML defaults carry a null Value, whereas the ResetPeriod and
        /// recipients defaults carry an empty string.
        /// </summary>
        private static readonly SettingValue ServiceAccessUntilDefaultValue = new SettingValue
        {
            Id = nameof(ServiceAccessUntil),
            SettingGroupId = SettingGroupId,
            Value = null,
            DataType = SettingValueDataType.DateTimeOffset.ToString()
        };

        private static readonly SettingValue IsSAMLEnabledDefaultValue = new SettingValue
        {
            Id = nameof(IsSAMLEnabled),
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(false),
            DataType = SettingValueDataType.Boolean.ToString()
        };

        private static readonly SettingValue SAMLLoginUrlDefaultValue = new SettingValue
        {
            Id = nameof(SAMLLoginUrl),
            SettingGroupId = SettingGroupId,
            Value = null,
            DataType = SettingValueDataType.String.ToString()
        };

        private static readonly SettingValue SAMLCertificateThumbprintDefaultValue = new SettingValue
        {
            Id = nameof(SAMLCertificateThumbprint),
            SettingGroupId = SettingGroupId,
            Value = null,
            DataType = SettingValueDataType.String.ToString()
        };

        private static readonly SettingValue SAMLLogoutUrlDefaultValue = new SettingValue
        {
            Id = nameof(SAMLLogoutUrl),
            SettingGroupId = SettingGroupId,
            Value = null,
            DataType = SettingValueDataType.String.ToString()
        };

        /// <summary>
        /// Every accessor pairs the same nameof key with its matching static default. The getter
        /// picks the base reader for the property's type (int, bool, array, DateTimeOffset or
        /// string), and every setter goes through SetSetting.
        /// </summary>
        public int? MinPasswordLength
        {
            get { return GetIntSetting(nameof(MinPasswordLength), MinPasswordLengthDefaultValue); }
            set { SetSetting(nameof(MinPasswordLength), value, MinPasswordLengthDefaultValue); }
        }

        public bool? RetryPolicyForLogin
        {
            get { return GetBooleanSetting(nameof(RetryPolicyForLogin), RetryPolicyForLoginDefaultValue); }
            set { SetSetting(nameof(RetryPolicyForLogin), value, RetryPolicyForLoginDefaultValue); }
        }

        public int? MaxNumberOfLoginAttempts
        {
            get { return GetIntSetting(nameof(MaxNumberOfLoginAttempts), MaxNumberOfLoginAttemptsDefaultValue); }
            set { SetSetting(nameof(MaxNumberOfLoginAttempts), value, MaxNumberOfLoginAttemptsDefaultValue); }
        }

        public int? ResetPeriod
        {
            get { return GetIntSetting(nameof(ResetPeriod), ResetPeriodDefaultValue); }
            set { SetSetting(nameof(ResetPeriod), value, ResetPeriodDefaultValue); }
        }

        /// <summary>
        /// The property is a string array, but its default is declared with the String data type,
        /// so the base GetArraySetting and SetSetting handle the conversion between the two.
        /// </summary>
        public string[] LockedAccountsNotificationRecipients
        {
            get { return GetArraySetting(nameof(LockedAccountsNotificationRecipients), LockedAccountsNotificationRecipientsDefaultValue); }
            set { SetSetting(nameof(LockedAccountsNotificationRecipients), value, LockedAccountsNotificationRecipientsDefaultValue); }
        }

        public DateTimeOffset? ServiceAccessUntil
        {
            get { return GetDateTimeOffsetSetting(nameof(ServiceAccessUntil), ServiceAccessUntilDefaultValue); }
            set { SetSetting(nameof(ServiceAccessUntil), value, ServiceAccessUntilDefaultValue); }
        }

        /// <summary>
        /// IsSAMLEnabled and the three SAML string settings are separate keys; nothing here
        /// requires a login URL or thumbprint to be set when IsSAMLEnabled is true.
        /// </summary>
        public bool? IsSAMLEnabled
        {
            get { return GetBooleanSetting(nameof(IsSAMLEnabled), IsSAMLEnabledDefaultValue); }
            set { SetSetting(nameof(IsSAMLEnabled), value, IsSAMLEnabledDefaultValue); }
        }

        public string SAMLLoginUrl
        {
            get { return GetStringSetting(nameof(SAMLLoginUrl), SAMLLoginUrlDefaultValue); }
            set { SetSetting(nameof(SAMLLoginUrl), value, SAMLLoginUrlDefaultValue); }
        }

        public string SAMLCertificateThumbprint
        {
            get { return GetStringSetting(nameof(SAMLCertificateThumbprint), SAMLCertificateThumbprintDefaultValue); }
            set { SetSetting(nameof(SAMLCertificateThumbprint), value, SAMLCertificateThumbprintDefaultValue); }
        }

        public string SAMLLogoutUrl
        {
            get { return GetStringSetting(nameof(SAMLLogoutUrl), SAMLLogoutUrlDefaultValue); }
            set { SetSetting(nameof(SAMLLogoutUrl), value, SAMLLogoutUrlDefaultValue); }
        }
    }
}
