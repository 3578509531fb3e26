/*
 * Reads and writes typed appSettings values in the running executable's configuration file. Each
 * call opens the file anew, so a load sees values saved earlier in the same run. Loading converts
 * the stored string to T and returns the default on a missing key or any failure. Saving stores
 * Convert.ToString of the value.
 */
using System;
using System.Configuration;

namespace Eldatix.CD.Admin.Client.Configuration
{
    internal static class ConfigurationPersister
    {
        public static T LoadAppSetting<T>(string settingsKey, T defaultValue)
        {
            try
            {
                var keyValue = LoadAppSettingInternal(settingsKey);

                if (keyValue == null)
                    return defaultValue;

                // Example: stored "42" with T as int gives 42; "abc" makes ChangeType throw, and
                // the catch returns the default.
                return (T)Convert.ChangeType(keyValue, typeof(T));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static void SaveAppSetting<T>(string key, T value)
        {
            SaveAppSettingInternal(key, Convert.ToString(value));
        }

        private static string LoadAppSettingInternal(string settingsKey)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            return config.AppSettings.Settings[settingsKey]?.Value;
        }

        private static void SaveAppSettingInternal(string settingsKey, string value)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            var allKeys = config.AppSettings.Settings;
            // This should remove duplicates if existing.
            if (allKeys[settingsKey] != null)
            {
                allKeys.Remove(settingsKey);
            }

            allKeys.Add(settingsKey, value);

            // Modified mode writes only the changed settings back to the file.
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
