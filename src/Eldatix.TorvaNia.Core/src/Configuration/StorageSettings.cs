/*
 * Ignores the "storage" JSON section and builds its value from CDStorageSettings instead. The
 * connection string is copied only when the storage type is exactly "Azure"; otherwise
 * ConnectionString stays null.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public sealed class StorageSettings : Settings<StorageSettings>
    {
        private static StorageSettings _settings = new StorageSettings();

        public static StorageSettings Instance => _settings.Get();

        public StorageSettings() : base("storage")
        {
        }

        public string ConnectionString { get; set; }

        /// <summary>
        /// Never reads the settings file or the section, so no reload observer is registered for
        /// this type.
        /// </summary>
        protected override StorageSettings InitializeSettings(string sectionName, bool includeEnvironmentVariables, string settingsPath)
        {
            var settings = new StorageSettings();

            var storageSettings = CDStorageSettings.Instance;
            if (storageSettings?.Accounts?.Storage?.Type == "Azure")
            {
                settings.ConnectionString = storageSettings?.Accounts?.Storage?.ConnectionString;
            }

            return settings;
        }
    }
}
