using System;
using System.Diagnostics;


namespace Eldatix.TorvaNia.Configuration
{
    public class LoggingSettings : Settings<LoggingSettings>
    {
        private static LoggingSettings _settings = new LoggingSettings();

        public static LoggingSettings Instance => _settings.Get();

        public event EventHandler LoggingSettingsReloaded;

        /// <summary>
        /// Binds from a SourceLevels name and stays Warning when absent.
        /// </summary>
        public SourceLevels SignalRHubServerTraceLevel { get; set; } = SourceLevels.Warning;
        
        public LoggingSettings() : base(sectionName: "Logging")
        {
        }

        public bool IdentityServerVerboseLogging { get; set; }
        public string TableLogsConnectionString { get; set; }
        public string SignalRHubClientTraceLevel { get; set; }
        public int? RemoveObsoleteFilesThresholdInDays { get; set; }

        /// <summary>
        /// Runs on each freshly bound instance, before Reloaded fires. The event reaches only
        /// handlers attached to that new instance, not to earlier ones.
        /// </summary>
        public override void Init()
        {
            LoggingSettingsReloaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
