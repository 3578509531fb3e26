/*
 * Produces a StorageSettings object without reading any file. Its InitializeSettings override
 * copies the connection string from CDStorageSettings when that type reports an Azure store.
 */
using System;
using Microsoft.Extensions.Configuration;

namespace Eldatix.TorvaNia.Configuration
{
    public sealed class StorageSettings : Settings<StorageSettings>
    {
        private static StorageSettings _settings = new StorageSettings();

        public static StorageSettings Instance => _settings.Get();

        public StorageSettings() : base(sectionName: "storage" )
        {     
        }

        /// <summary>
        /// Ignores the section name, the path and the environment flag. It never registers a reload
        /// observer and never calls ProcessInit, so Init and Reloaded do not run for this type and
        /// file changes do not rebuild it.
        /// </summary>
        protected override StorageSettings InitializeSettings(string sectionName, bool includeEnvironmentVariables, string settingsPath)
        {
            var legacySettings = new StorageSettings();
            var legacyCdStorageSettings = CDStorageSettings.Instance;
            // A null anywhere in the chain, or a Type other than Azure, leaves ConnectionString
            // null.
            if(legacyCdStorageSettings?.Accounts?.Storage?.Type == "Azure")
            {
                legacySettings.ConnectionString = legacyCdStorageSettings?.Accounts?.Storage?.ConnectionString;
            }

            return legacySettings;
        }

        public string ConnectionString { get; set; }
    }
}
