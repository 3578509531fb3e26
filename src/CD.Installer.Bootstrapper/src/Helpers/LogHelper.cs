using System;
using Eldatix.CD.Installer.Bootstrapper.Localization;
using Eldatix.CD.Logging.Export;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Eldatix.CD.Installer.Bootstrapper.Helpers
{
    /// <summary>
    /// Writes to the bundle log and saves the collected logs as an archive the user names.
    /// </summary>
    public static class LogHelper
    {
        public static BootstrapperApplication CurrentBootstrapper { get; set; }

        public static void LogInfo(string message)
        {
            CurrentBootstrapper?.Engine.Log(LogLevel.Standard, message);
        }

        public static void LogError(string message)
        {
            CurrentBootstrapper?.Engine.Log(LogLevel.Error, message);
        }

        /// <summary>
        /// onProgress follows the export steps; onFinished runs when the export has ended, also
        /// when it was cancelled or failed.
        /// </summary>
        public static void SaveLogs(string brandName, LogExporterProgressAction onProgress, Action onFinished)
        {
            LogExporter.ExportLogsUiAsync("Zip (*.zip)|*.zip", LocalizedStrings.SaveLogs, brandName, true, onProgress)
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        LogError(task.Exception?.ToString());
                    }

                    onFinished?.Invoke();
                });
        }
    }
}
