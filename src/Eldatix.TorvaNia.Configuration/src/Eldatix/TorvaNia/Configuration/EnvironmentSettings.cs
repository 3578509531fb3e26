/*
 * Binds process-wide options from the root of the configuration rather than from a named section.
 * Top-level JSON keys and plain or prefixed environment variables, such as DEPLOYMENT_PURPOSE or
 * IsDocker, therefore map straight onto these properties.
 */
using System;


namespace Eldatix.TorvaNia.Configuration
{
    public sealed class EnvironmentSettings : Settings<EnvironmentSettings>
    {
        /// <summary>
        /// Holder only: reads go through Get, which yields the bound object rather than this
        /// instance.
        /// </summary>
        private static readonly EnvironmentSettings _settings = new EnvironmentSettings();

        /// <summary>
        /// Evaluated on every access, so it follows reloads; a reference a caller keeps does not.
        /// </summary>
        public static EnvironmentSettings Instance => _settings.Get();

        public int DockerExposePort { get; set; } = 5000;
        public string ForwardedHostHeaderName { get; set; } = "X-Original-Host";

        /// <summary>
        /// The initializer list is kept whenever configuration binds no EUCountryCodes entries.
        /// </summary>
        public string[] EUCountryCodes { get; set; } = new[]
        {
            "AT", "BE", "BG", "HR", "CY", "CZ",
            "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU",
            "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE"
        };

        /// <summary>
        /// A null section name makes InitializeSettings bind the whole configuration root.
        /// </summary>
        public EnvironmentSettings() : base(sectionName: null, includeEnvironmentVariables: true)
        {
        }

        public string DEPLOYMENT_PURPOSE { get; set; }

        public bool IsDocker { get; set; }

        public bool DisableAutomaticMigrations { get; set; }

        public bool DisableBackgroundTasks { get; set; }

        public bool DisableManagementPortal { get; set; }

        public bool DisableExcelToPdfConversion { get; set; }

        public bool FeatureDisabledInLegacyModule { get; set; }

        public bool BackgroundTasksProcess { get; set; }

        public bool DebugMode { get; set; }

        public bool EnableAllFeatures { get; set; }

        public string[] EnabledFeatures { get; set; }

        /// <summary>
        /// Null when no value is configured.
        /// </summary>
        public DateTimeOffset? RawTransactionsInitialDate { get; set; }

        public bool DisableLegalDocumentsCheck { get; set; }

        public string ReverseProxyUri { get; set; }
    }
}
