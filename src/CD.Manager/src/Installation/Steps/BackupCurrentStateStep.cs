/*
 * Saves the current contents of the data folder and the database before installation changes
 * anything. Top-level entries of the data folder are listed and stored in the context. Files, and
 * folders not named in the ignore set, are copied into the backup folder. The database backup runs
 * next, and only then is the context marked as having a backup. When installation resumes after a
 * Windows restart, the existing backup is kept and just marked as created.
 */
using System;
using System.Linq;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;
using System.IO;

namespace Eldatix.CD.Manager.Installation.Steps
{
    internal class BackupCurrentStateStep : InstallerStep
    {
        /// <summary>
        /// Resolved once at construction, so the same backup location is used for the whole run.
        /// </summary>
        private readonly string _backupFolder;

        public BackupCurrentStateStep(IInstallerContext context) : base(context)
        {
            _backupFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.BackupFolder);
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        protected override void ExecuteInternal()
        {
            // We already have backup and we continue installation after windows restart
            if (Context.Options.InstallationContinuesAfterWindowsRestart)
            {
                // Nothing is copied here, because the backup from the run before the restart is
                // reused.
                Context.BackupCreated = true;

                return;
            }

            OnProgress(LocalizedStrings.BackingUpCurrentState);
            ManagerEventSource.Log.CreatingBackupFolder(_backupFolder);

            try
            {
                var dataFolder = PlatformFoldersHelper.GetDataFolder(PlatformFolders.DataFolder);

                // The listing covers only the top level of the data folder. ToList takes the
                // snapshot once, so later changes to the folder do not change what is stored.
                Context.AllInstallDirectoryItems =
                    new DirectoryInfo(
                            dataFolder)
                        .GetFileSystemInfos()
                        .ToList();

                // Ignore manager backup folder - not needed to be copied since it is new (and empty) folder
                var backupFolderList = Context.AllInstallDirectoryItems?
                    .Where(fsInfo => fsInfo is FileInfo || !Installer.BackupIgnoredDirs.Contains(fsInfo.Name.ToLowerInvariant()))
                    .ToList();

                // If every entry is filtered out, the backup folder is not created, but the
                // database backup below still runs.
                if (backupFolderList.Any())
                {
                    DirectoryHelper.EnsureDirectoryExists(_backupFolder, true);

                    foreach (var packageContent in backupFolderList)
                    {
                        var fsDest = Path.Combine(_backupFolder, packageContent.Name);

                        if (packageContent is DirectoryInfo)
                        {
                            ManagerEventSource.Log.CopyDirectory(packageContent.FullName, fsDest);

                            DirectoryHelper.CopyDirectory(packageContent.FullName, fsDest);
                        }
                        else
                        {
                            ManagerEventSource.Log.CopyFile(nameof(BackupCurrentStateStep), packageContent.FullName, fsDest);

                            // Overwrites any file of the same name already in the backup folder.
                            File.Copy(packageContent.FullName, fsDest, true);
                        }
                    }
                }

                // Runs after the file copy, so a failure in the copy loop skips the database
                // backup.
                Context.DatabaseInstaller.Backup();

                // Reached only when both the file copy and the database backup succeed. On any
                // exception the flag keeps its earlier value.
                Context.BackupCreated = true;

                ManagerEventSource.Log.CreatedBackupDirectory(_backupFolder);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the exception is rethrown to the
                // caller.
                ManagerEventSource.Log.CreatingBackupFailed(ex.Message);

                throw;
            }
        }
    }
}
