/*
 * Holds update commands, paths and timing under the "AutoUpdate" section name; the check interval
 * starts at 0 and the download schedule cap at 60 minutes.
 */
namespace Eldatix.TorvaNia.Configuration
{
    public class AutoUpdateSettings : Settings<AutoUpdateSettings>
    {
        public static AutoUpdateSettings Instance => _settings.Get();
        public string CheckForUpdatesCmd { get; set; }
        public string DownloadUpdatesCmd { get; set; }

        public string InstallUpdatesCmd { get; set; }

		public string APStoreConfigPath { get; set; }

		public string AdministrationBaseUri { get; set; }

        public int CheckUpdatesIntervalSeconds { get; set; }

        public int MaxDownloadUpdatesScheduleMinutes { get; set; } = 60;

        /// <summary>
        /// Splits on '|' and returns the first part only when there are exactly two parts, e.g.
        /// "check.exe|--quiet" gives "check.exe". A value like "a|b|c", a value without '|' and
        /// null are all returned unchanged.
        /// </summary>
        public string GetCheckForUpdatesExecutable()
        {
            var strings = CheckForUpdatesCmd?.Split('|');

            return strings is {Length: 2}
                ? strings[0]
                : CheckForUpdatesCmd;
        }

        public AutoUpdateSettings() : base("AutoUpdate", null, true) { }

        private static AutoUpdateSettings _settings = new AutoUpdateSettings();
    }
}
