/*
 * Holds diagnostics notification receivers and categories as string arrays stored through the
 * SettingGroup base. Each property passes its nameof key and an empty-string default to
 * GetArraySetting when read and to SetSetting when written. Id always reports the current value of
 * the static group identifier.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Settings.Contracts
{
    public class DiagnosticsSettings : SettingGroup
    {
        /// <summary>
        /// This field is not readonly, so reassigning it changes what Id returns. The defaults
        /// below keep the value they copied when the static fields initialized.
        /// </summary>
        public static string SettingGroupId = "DiagnosticsSettings";

        #region Defaults

        /// <summary>
        /// The Ids use nameof, so renaming a property renames its setting key and its default's Id
        /// together.
        /// </summary>
        private static readonly SettingValue EventNotificationReceiversDefaultValue = new SettingValue
        {
            Id = nameof(EventNotificationReceivers),
            SettingGroupId = SettingGroupId,
            Value = string.Empty,
            DataType = nameof(String)
        };

        private static readonly SettingValue EventNotificationCategoriesDefaultValue = new SettingValue
        {
            Id = nameof(EventNotificationCategories),
            SettingGroupId = SettingGroupId,
            Value = string.Empty,
            DataType = nameof(String)
        };

        #endregion

        public override string Id
        {
            get => SettingGroupId;
            // The setter discards assignments, so Id cannot be changed per instance.
            set { }
        }

        public DiagnosticsSettings()
        {

        }

        public DiagnosticsSettings(
            SettingGroup settingGroup,
            IEnumerable<SettingValue> settingValues) : base(settingGroup, settingValues)
        {
        }

        public string[] EventNotificationReceivers
        {
            get => GetArraySetting(nameof(EventNotificationReceivers), EventNotificationReceiversDefaultValue);
            set => SetSetting(nameof(EventNotificationReceivers), value, EventNotificationReceiversDefaultValue);
        }

        public string[] EventNotificationCategories
        {
            get => GetArraySetting(nameof(EventNotificationCategories), EventNotificationCategoriesDefaultValue);
            set => SetSetting(nameof(EventNotificationCategories), value, EventNotificationCategoriesDefaultValue);
        }
    }
}
