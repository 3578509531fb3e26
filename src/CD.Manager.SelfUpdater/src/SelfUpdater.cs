/*
 * Updates an installed package in place to the newest version found at a source, keeping the
 * running copy as a backup until the swap succeeds. The constructor builds a per-package layout of
 * DownloadCache, Old, New and Tmp folders under the given temp folder, and creates the
 * installation source and installer from it. UpdateToLatestVersion runs the steps in a fixed
 * order: find the package, download it, install it into Tmp, move the current files into Old, move
 * Tmp into the executable's folder, then restart or exit. Any exception triggers Rollback, which
 * reads two flags set during the backup move to decide whether Old must be restored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Eldatix.AP.SingleInstanceApplication;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Pkg.Downloader.InstallationSource;
using Eldatix.CD.Manager.Pkg.Installer;
using Eldatix.CD.Manager.Pkg.Repository.Contracts;

namespace Eldatix.CD.Manager.SelfUpdater
{
    public class SelfUpdater
    {
        private const string DownloadCacheFolderName = "DownloadCache";
        private const string OldVersionFolderName = "Old";
        private const string NewVersionFolderName = "New";
        private const string TmpVersionFolderName = "Tmp";
        private readonly SingletonApplication _application;
        private readonly string _packageId;
        private readonly Version _currentVersion;
        private readonly string[] _commandLineArgs;
        private readonly string _packageFolder;

        private readonly string _downloadCacheFolder;
        private readonly string _oldVersionFolder;
        private readonly string _newVersionFolder;
        private readonly string _tmpVersionFolder;
        private readonly string _source;
        private readonly int _upgrageInstalledExitCode;

        private readonly InstallationSource _installationSource;
        private readonly IPackageInstaller _packageInstaller;

        /// <summary>
        /// Set just before the current files start moving to Old; from then on a failure means the
        /// package folder may be incomplete and Rollback must restore it.
        /// </summary>
        private bool _backupOfCurrentVersionNeeded;
        /// <summary>
        /// Set only after the move to Old has completed, so Rollback can tell a full backup from a
        /// partial one.
        /// </summary>
        private bool _backupOfCurrentVersionCreated;

        public SelfUpdater(SingletonApplication application, string brand, string packageId, Version currentVersion, string source, string tempUpdateFolder, IEnumerable<string> commandLineArgs, int upgrageInstalledExitCode)
        {
            _application = application;
            _packageId = packageId;
            _currentVersion = currentVersion;
            _source = source;
            _upgrageInstalledExitCode = upgrageInstalledExitCode;

            _packageFolder = GetPackageFolder();
            _commandLineArgs = commandLineArgs.ToArray();

            // Example: tempUpdateFolder C:\Temp\Upd and packageId Pkg give
            // C:\Temp\Upd\Pkg\DownloadCache, \Old, \New and \Tmp, so different packages never
            // share these folders.
            var updateFolder = Path.Combine(tempUpdateFolder, packageId);
            _downloadCacheFolder = Path.Combine(updateFolder, DownloadCacheFolderName);
            _oldVersionFolder = Path.Combine(updateFolder, OldVersionFolderName);
            _newVersionFolder = Path.Combine(updateFolder, NewVersionFolderName);
            _tmpVersionFolder = Path.Combine(updateFolder, TmpVersionFolderName);
            
            var installationSourceFactory = new InstallationSourceFactory(brand);
            // new Uri throws on a source that is not an absolute URI, so a bad source fails here
            // in the constructor rather than during the update.
            _installationSource = installationSourceFactory.CreateInstallationSource(new Uri(source), new DirectoryInfo(_downloadCacheFolder), true);
            // The installer reads packages from the source's local cache, which lives in the
            // DownloadCache folder, and is given the New folder as its own target.
            _packageInstaller = new PackageInstaller(_installationSource.LocalRepositoryCache, _newVersionFolder);

            _backupOfCurrentVersionNeeded = false;
            _backupOfCurrentVersionCreated = false;
        }

        public void UpdateToLatestVersion(bool automaticallyStartNewVersionAfterSelfUpdate)
        {
            try
            {
                DoUpdate(automaticallyStartNewVersionAfterSelfUpdate);
            }
            catch (Exception ex)
            {
                // Catches every failure from DoUpdate, including errors from the blocking download
                // wait; if Rollback itself throws, that SelfUpdaterException escapes to the caller
                // and Finished(false) is not logged.
                SelfUpdaterEventSource.Logger.RollingBack(ex.ToString());
                SelfUpdaterEventSource.Logger.MovingDirectory($"Moving {_oldVersionFolder} to {_packageFolder}");
                Rollback();

                SelfUpdaterEventSource.Logger.Finished(false);
            }
        }

        private void DoUpdate(bool automaticallyStartNewVersionAfterSelfUpdate)
        {
            SelfUpdaterEventSource.Logger.SearchingForUpdate($"Current version: {_packageId} v{_currentVersion}, searching in: {_source}");

            var package = _installationSource.FindPackage(_packageId, null, null);
            // Only a strictly newer version is installed: with current 2.1.0, a found 2.1.0 or
            // 2.0.5 ends here before any folder is touched.
            if ((package == null) || (package.Version <= _currentVersion))
            {
                SelfUpdaterEventSource.Logger.NoUpdateAvailable();
                return;
            }

            SelfUpdaterEventSource.Logger.UpdateAvailable(package.Version?.ToString());

            SelfUpdaterEventSource.Logger.LogUpdateFolder($"Download cache: {_downloadCacheFolder}");
            DirectoryHelper.EnsureDirectoryExists(_downloadCacheFolder, true);           // cache may already exist

            SelfUpdaterEventSource.Logger.LogUpdateFolder($"Old version: {_oldVersionFolder}");
            DirectoryHelper.EnsureDirectoryExists(_oldVersionFolder, true);              // where we copy old version

            SelfUpdaterEventSource.Logger.LogUpdateFolder($"New version: {_newVersionFolder}");
            DirectoryHelper.EnsureDirectoryExists(_newVersionFolder, true);              // where we extract new version

            SelfUpdaterEventSource.Logger.LogUpdateFolder($"Tmp install: {_tmpVersionFolder}");
            DirectoryHelper.EnsureDirectoryExists(_tmpVersionFolder, true);              // where we install new version in order to preserve files/folders

            SelfUpdaterEventSource.Logger.DownloadingPackage($"Downloading {package.Id} v{package.Version} from {_source}");
            // Wait blocks until the download finishes; a fault surfaces here as an exception,
            // before any file of the current version has moved.
            _installationSource.DownloadPackageAsync(package.FileName, package.FileSize, CancellationToken.None).Wait();

            SelfUpdaterEventSource.Logger.Installing($"Installing {package.Id} v{package.Version} to {_tmpVersionFolder}");
            // Installing into Tmp first leaves the package folder untouched; if this throws,
            // _backupOfCurrentVersionNeeded is still false and Rollback does nothing.
            _packageInstaller.Install(_packageId, package.Version, true, _tmpVersionFolder, false);

            SelfUpdaterEventSource.Logger.MovingDirectory($"Moving {_packageFolder} to {_oldVersionFolder}");
            MoveCurrentVersionToTempDirectory();

            SelfUpdaterEventSource.Logger.MovingDirectory($"Moving {_tmpVersionFolder} to {_packageFolder}");
            MoveNewVersionToWorkingDirectory();

            if (automaticallyStartNewVersionAfterSelfUpdate)
            {
                SelfUpdaterEventSource.Logger.Restarting($"filename: {_application.ExeFilename}, arguments: {string.Join(" ", _commandLineArgs)}");
                _application.Restart(_commandLineArgs, _upgrageInstalledExitCode, false, false);
            }
            else
            {
                _application.Exit(_upgrageInstalledExitCode);
            }

            SelfUpdaterEventSource.Logger.Finished(true);
        }
        
        private void MoveCurrentVersionToTempDirectory()
        {
            // Removes any Old folder left by an earlier run so the backup holds only the current
            // version's files.
            DirectoryHelper.DeleteDirectory(_oldVersionFolder);

            _backupOfCurrentVersionNeeded = true;
            // If this move throws partway, Needed is true but Created stays false, and Rollback
            // reports the backup as missing instead of restoring partial files.
            DirectoryHelper.MoveDirectoryContents(_packageFolder, _oldVersionFolder, true);
            _backupOfCurrentVersionCreated = true;
        }
        
        private void MoveNewVersionToWorkingDirectory()
        {
            // Both flags are true by now, so a failure here or in the next move makes Rollback
            // restore the package folder from Old.
            DirectoryHelper.CleanUpDirectory(_packageFolder);
            DirectoryHelper.MoveDirectoryContents(_tmpVersionFolder, _packageFolder, true);
        }

        private void Rollback()
        {
            if (_backupOfCurrentVersionNeeded)
            {
                if (_backupOfCurrentVersionCreated && Directory.Exists(_oldVersionFolder))
                {
                    try
                    {
                        DirectoryHelper.RollbackDirectory(_oldVersionFolder, _packageFolder);
                    }
                    catch (Exception ex)
                    {
                        SelfUpdaterEventSource.Logger.RollbackFailed(ex.ToString());
                        // The original error becomes the inner exception so the cause of the
                        // failed restore is kept.
                        throw CreateRollbackFailedException(ex);
                    }
                }
                else
                {
                    SelfUpdaterEventSource.Logger.RollbackFailed($"Backup of current version not found ({_oldVersionFolder})");
                    throw CreateRollbackFailedException(null);
                }
            }
        }

        private static string GetPackageFolder()
        {
            // because we know that location of SelfUpdater is directly in the parent folder of the executable:            
            var dirInfo = new DirectoryInfo(Assembly.GetEntryAssembly().Location);
            // The entry assembly's file path, e.g. C:\App\Manager.exe, has its containing folder
            // C:\App as Parent; the result is null only if the path has no parent.
            return dirInfo.Parent?.FullName;
        }

        private static SelfUpdaterException CreateRollbackFailedException(Exception innerException)
        {
            return new SelfUpdaterException(
                "Failed to restore original version of application after error during updating to the latest version.\n" +
                "Application might be corrupted.", innerException);
        }

        private void OutOfProcessCleanUp(int deleteDelay, string folderPath)
        {
            if (folderPath == null || folderPath.IndexOf('"') >= 0)
            {
                return;
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = $"/C choice /C Y /D Y /N /T {deleteDelay} & rmdir /Q /S \"{folderPath}\"",
                UseShellExecute = false,
                CreateNoWindow = true
            };

            Process.Start(startInfo);
        }
    }
}
