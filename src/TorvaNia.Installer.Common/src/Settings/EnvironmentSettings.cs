/*
 * Loads environment settings once into a static Instance, from Settings.json under
 * PackageRoot/Config beside the executing assembly. The static constructor first stores a
 * default-constructed instance. A missing file, or a read or parse error, therefore leaves empty
 * Connectivity and Security objects instead of a failed type initialiser. Errors are only logged,
 * never rethrown.
 */
using Newtonsoft.Json;
using System.IO;
using System.Reflection;

namespace TorvaNia.Installer.Common.Settings
{
    internal sealed class EnvironmentSettings
    {
        private static readonly string SettingsPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "PackageRoot", "Config", "Settings.json");

        static EnvironmentSettings()
        {
            Instance = new EnvironmentSettings();
            if (File.Exists(SettingsPath))
            {
                try
                {
                    var jsonValue = File.ReadAllText(SettingsPath);
                    // A file whose JSON is literally null sets Instance to null; the log line
                    // below copes with that through null-conditional access.
                    Instance = JsonConvert.DeserializeObject<EnvironmentSettings>(jsonValue);
                    TempLogger.Instance.Write($"Environment settings: CMPBaseUri={Instance?.Connectivity?.CMPBaseUri}", LogRecType.Info);
                }
                catch (System.Exception exception)
                {
                    TempLogger.Instance.Write($"Error initializing EnvironmentSettings: {exception}", LogRecType.Error);
                }
            }
            else
            {
                TempLogger.Instance.Write($"Environment settings: settings file not found at {SettingsPath}", LogRecType.Info);
            }
        }

        private EnvironmentSettings()
        {
        }

        public static EnvironmentSettings Instance { get; }

        public ConnectivitySettings Connectivity { get; set; } = new ConnectivitySettings();

        public SecuritySettings Security { get; set; } = new SecuritySettings();
    }

    internal sealed class ConnectivitySettings
    {
        public string CMPBaseUri { get; set; }
    }

    internal sealed class SecuritySettings
    {
        public string LicenseSignatureKey { get; set; }
    }
}
