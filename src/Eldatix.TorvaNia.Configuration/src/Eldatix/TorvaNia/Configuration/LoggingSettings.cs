/*
 * Binds the Logging section and notifies LoggingSettingsReloaded subscribers after every bind,
 * including a bind against a missing section, because the Init override fires the shared handler
 * list. A missing settings file yields a plain instance on which Init never runs, so no
 * notification is raised in that case.
 */
using System;
using System.Diagnostics;


namespace Eldatix.TorvaNia.Configuration
{
    public class LoggingSettings : Settings<LoggingSettings>
    {
        private static LoggingSettings _settings = new LoggingSettings();

        public static LoggingSettings Instance => _settings.Get();

        /// <summary>
        /// The handler list is static, so it survives the instance swap done on each reload and a
        /// subscriber attaches only once.
        /// </summary>
        private static EventHandler _loggingSettingsReloaded;

        public event EventHandler LoggingSettingsReloaded
        {
            add { _loggingSettingsReloaded += value; }
            remove { _loggingSettingsReloaded -= value; }
        }

        /// <summary>
        /// Default used when the section sets no value.
        /// </summary>
        public SourceLevels SignalRHubServerTraceLevel { get; set; } = SourceLevels.Warning;
        
        public LoggingSettings() : base(sectionName: "Logging")
        {
        }

        public bool IdentityServerVerboseLogging { get; set; }
        public string TableLogsConnectionString { get; set; }
        public string SignalRHubClientTraceLevel { get; set; }
        /// <summary>
        /// Null when not configured.
        /// </summary>
        public int? RemoveObsoleteFilesThresholdInDays { get; set; }

        /// <summary>
        /// Runs on each freshly bound instance, before Reloaded fires. The event reaches
        /// handlers attached through any instance, including earlier ones.
        /// </summary>
        public override void Init()
        {
            _loggingSettingsReloaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
