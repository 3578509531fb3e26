/*
 * Holds TopDesk connection details, an empty customer filter by default, a 60-minute logs break
 * point and attachment rules under the "TopDesk" section name.
 */
using Eldatix.TorvaNia.Configuration;

namespace TorvaNia.Configuration.Shared
{
    public class TopDeskSettings : Settings<TopDeskSettings>
    {
        public static TopDeskSettings Instance => _settings.Get();

        public string[] CustomerFilter { get; set; } = [];

        public int LogsBreakPointInMinutes { get; set; } = 60;

        /// <summary>
        /// Logs and screenshots each get their own instance, so changing one object's flags leaves
        /// the other unchanged.
        /// </summary>
        public TopDeskAttachmentSettings LogsSettings { get; set; } = new TopDeskAttachmentSettings { Collect = true, VisibleToCaller = false };

        public TopDeskAttachmentSettings ScreenshotSettings { get; set; } = new TopDeskAttachmentSettings { Collect = true, VisibleToCaller = false };

        public TopDeskSettings() : base("TopDesk", null, true) {}

        public string Uri { get; set; }
        public string User { get; set; }
        public string ApplicationPassword { get; set; }

        private static TopDeskSettings _settings = new TopDeskSettings();
    }
}
