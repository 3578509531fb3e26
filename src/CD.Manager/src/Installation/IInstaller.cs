/*
 * Contract for the installer that drives a whole run: it exposes the installation source, the
 * application list, the planner, the downloader and the installers, switches source or repair mode
 * asynchronously, plans and applies changes, and reports progress and completion through events.
 */
using System;
using System.Threading.Tasks;

using Eldatix.CD.Manager.Applications;
using Eldatix.CD.Manager.Helpers;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Downloader.PackageDownloader;
using Eldatix.CD.Manager.Pkg.Installer;
using Eldatix.CD.Manager.Planner;

namespace Eldatix.CD.Manager.Installation
{
    public interface IInstaller
    {
        event EventHandler<Exception> DownloadFailed;

        bool IsRepairMode { get; }

        Task SetRepairModeAsync(bool isRepairMode);

        InstallationSource       InstallationSource { get; }
        IApplicationSource       ApplicationSource { get; }
        IPackageDownloader       PackageDownloader{ get; }
        InstallationPlanner      InstallationPlanner{ get; }
        IPackageInstaller        PackageInstaller{ get; }
        PrerequisiteInstaller    PrerequisiteInstaller{ get; }
        RestartManager           RestartManager{ get; }
        bool                     IsElevationRequired { get; }
        bool                     IsWindowsRestartRequired { get; }
        InstallerOptions         Options { get; }

        Task SetNewInstallationSourceAsync(string newSource);
        // proxy can be used by tests to mock IApplicationSource
        Task SetNewInstallationSourceAsync(string newSource, Func<IApplicationSource, IApplicationSource> setApplicationSourceProxy);

        // UI thread
        void Plan();

        // worker thread
        bool ApplyChanges();

        void ApplyDelayedChanges();

        /// <summary>
        /// Completed carries an InstallationResult, while progress is reported separately as a step
        /// signal, a progress-bar mode and a text message.
        /// </summary>
        event EventHandler<InstallationResult> Completed;
        event EventHandler<int>                Started;
        event EventHandler                     ProgressStep;
        event EventHandler<ProgressType>       SetProgressType;
        event EventHandler<string>             ProgressMessage;
    }

    /// <summary>
    /// Tells SetProgressType listeners whether progress should be shown in counted steps or only as
    /// ongoing activity.
    /// </summary>
    public enum ProgressType
    {
        Normal,
        Indeterminate
    }
}
