namespace Eldatix.TorvaNia.Stock
{
    using System;
    using System.Collections.Generic;

    using Eldatix.TorvaNia.Settings;
    using Eldatix.TorvaNia.Settings.Contracts;

    /// <summary>
    /// Phone settings.
    /// </summary>
    public class CloudDeviceSettings : SettingGroup
    {
        /// <summary>
        /// Phone settings ID
        /// </summary>
        public static string SettingGroupId = nameof(CloudDeviceSettings);

        /// <summary>
        /// Default value for 'show newsfeed' setting.
        /// </summary>
        private static readonly SettingValue CloudDeviceShowNewsfeedDefaultValue = new SettingValue
        {
            Id = nameof(CloudDeviceShowNewsfeed),
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        /// <summary>
        /// Default value for 'device auto logout' setting.
        /// </summary>
        private static readonly SettingValue CloudDeviceAutoLogoutDefaultValue = new SettingValue
        {
            Id = nameof(CloudDeviceAutoLogout),
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(true),
            DataType = nameof(Boolean)
        };

        /// <summary>
        /// Default value for 'Inactivity Logout time' setting.
        /// </summary>
        private static readonly SettingValue CloudDeviceInactivityLogoutTimeDefaultValue = new SettingValue
        {
            Id = nameof(CloudDeviceInactivityLogoutTime),
            SettingGroupId = SettingGroupId,
            Value = Convert.ToString(120000),
            DataType = nameof(Int32)
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudDeviceSettings"/> class.
        /// </summary>
        public CloudDeviceSettings()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudDeviceSettings"/> class.
        /// </summary>
        /// <param name="settingGroup">The setting group.</param>
        /// <param name="settingValues">The setting values.</param>
        public CloudDeviceSettings(SettingGroup settingGroup, IEnumerable<SettingValue> settingValues) :
            base(settingGroup, settingValues)
        { }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public override string Id
        {
            // Id always returns the group constant, so every instance of this group reports the
            // same identifier.
            get => SettingGroupId;
            // Assigned values are discarded, so Id never differs from SettingGroupId.
            set { }
        }

        /// <summary>
        /// Show/hide Newsfeed in the newer (Newsfeed) mobile nativeClient.
        /// </summary>
        /// <value>
        ///   <c>true</c> if show Newsfeed; otherwise, <c>false</c>.
        /// </value>
        public bool? CloudDeviceShowNewsfeed
        {
            // The key comes from nameof, so renaming this property changes the setting key, and
            // the default's Id follows the same name. The default is stored as the text "True"
            // with data type "Boolean".
            get => GetBooleanSetting(nameof(CloudDeviceShowNewsfeed), CloudDeviceShowNewsfeedDefaultValue);
            set => SetSetting(nameof(CloudDeviceShowNewsfeed), value, CloudDeviceShowNewsfeedDefaultValue);
        }

        /// <summary>
        /// Inactivity logout feature active/inactive for the scan device.
        /// </summary>
        /// <value>
        ///   <c>true</c> if logout active; otherwise <c>false</c>.
        /// </value>
        public bool? CloudDeviceAutoLogout
        {
            // The default also holds the text "True" typed "Boolean", and the key again follows
            // the property name through nameof.
            get => GetBooleanSetting(nameof(CloudDeviceAutoLogout), CloudDeviceAutoLogoutDefaultValue);
            set => SetSetting(nameof(CloudDeviceAutoLogout), value, CloudDeviceAutoLogoutDefaultValue);
        }

        /// <summary>
        /// The time period until the scan device logs out when there is no activity on the device.
        /// </summary>
        /// <value>
        /// The cloud device inactivity logout time.
        /// </value>
        public int? CloudDeviceInactivityLogoutTime
        {
            // The default is held as the text "120000" with data type "Int32", and the property
            // exposes it as a nullable int.
            get => GetIntSetting(nameof(CloudDeviceInactivityLogoutTime), CloudDeviceInactivityLogoutTimeDefaultValue);
            // The same default object is passed along with the new value, which may be null.
            set => SetSetting(nameof(CloudDeviceInactivityLogoutTime), value, CloudDeviceInactivityLogoutTimeDefaultValue);
        }
    }
}
