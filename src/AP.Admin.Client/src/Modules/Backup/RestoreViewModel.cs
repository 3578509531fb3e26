/*
 * Drives the restore screen: the user picks a backup zip, the path is validated as it is set, and
 * the restore command stops the services, converts a legacy backup when needed, restores it and
 * starts the services again. Validation and restore outcomes are shown through RestoreErrorMessage
 * and IsRestoreSuccess, and progress is reported through the notification service.
 * ConvertedBackupPath is the hand-off between conversion and restore, so ConvertLegacyBackup must
 * finish before DoRestore runs.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Eldatix.AP.Presentation.Help;
using Eldatix.CD.Admin.Client.Events;
using Eldatix.CD.Admin.Client.Helpers;
using Eldatix.CD.Admin.Client.Localization;
using Eldatix.CD.Admin.Client.Services;
using Eldatix.CD.Admin.Client.ViewModels;
using Eldatix.CD.Backup;
using Eldatix.CD.Backup.Logging;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Linq.Expressions;
using Application = System.Windows.Application;

namespace Eldatix.CD.Admin.Client.Modules.Backup
{
    [Export]
    public class RestoreViewModel : ViewModelBase
    {
        private readonly IBackupService _backupService;
        private readonly IOperationProgressNotificationService _notificationService;
        private readonly IAdveonServiceController _adveonServiceController;

        private bool _isRestoreAvailable;
        private string _convertedBackupPath;
        private bool _isLegacyBackup;
        private string _restoreErrorMessage;
        private string _backupPath;
        private bool _isRestoreSuccess;
        private bool _isRestoreEnabled;
        private bool _enableRunRestoreButton;

        [ImportingConstructor]
        public RestoreViewModel(IEventAggregator eventAggregator,
                                IBackupService backupService,
                                IHelpProvider helpProvider,
                                IOperationProgressNotificationService notificationService,
                                IAdveonServiceController adveonServiceController)
            : base("Restore_Title", eventAggregator, helpProvider)
        {
            // Both commands are enabled only while no operation is running; RestoreCommand is
            // created first because the IsRestoreEnabled setter raises its CanExecuteChanged.
            RestoreCommand = new DelegateCommand(RestoreCommandExecute, () => !IsBusy);
            BrowseBackupFileCommand = new DelegateCommand(BrowseBackupFileCommandExecute, () => !IsBusy);
            _backupService = backupService;
            _notificationService = notificationService;
            _adveonServiceController = adveonServiceController;
            IsRestoreSuccess = false;
            // Read once at construction; later changes in the service's availability are not
            // picked up here.
            IsRestoreAvailable = backupService.IsBackupRestoreAvailable();
        }

        public bool IsRestoreAvailable
        {
            get { return _isRestoreAvailable; }
            set
            {
                if (value != _isRestoreAvailable)
                {
                    _isRestoreAvailable = value;
                    OnPropertyChanged(() => IsRestoreAvailable);
                }
            }
        }

        public string ConvertedBackupPath
        {
            get { return _convertedBackupPath; }
            set
            {
                if (value != _convertedBackupPath)
                {
                    _convertedBackupPath = value;
                    OnPropertyChanged(() => ConvertedBackupPath);
                }
            }
        }

        public bool IsLegacyBackup
        {
            get { return _isLegacyBackup; }
            set
            {
                if (value != _isLegacyBackup)
                {
                    _isLegacyBackup = value;
                    OnPropertyChanged(() => IsLegacyBackup);
                }
            }
        }

        public string RestoreErrorMessage
        {
            get { return _restoreErrorMessage; }
            set
            {
                if (_restoreErrorMessage != value)
                {
                    _restoreErrorMessage = value;
                    OnPropertyChanged(() => RestoreErrorMessage);
                    // A non-blank error also clears the success flag, so a newly shown error hides
                    // an earlier success.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        IsRestoreSuccess = false;
                    }
                }
            }
        }

        public string BackupPath
        {
            get { return _backupPath; }
            set
            {
                if (_backupPath != value)
                {
                    _backupPath = value;
                    // The value must not be null. The checks short-circuit in order: a name
                    // without .zip fails without touching the disk or changing the message, a
                    // missing file sets Restore_BackupZipNotExist, and only an existing zip is
                    // opened to read its version. For example, D:\b.ZIP passes the
                    // case-insensitive extension check.
                    EnableRunRestoreButton = _backupPath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
                        && PackageExistOnBackupPath() && IsSupportedBackup();
                    if (EnableRunRestoreButton)
                    {
                        // A fully valid path clears any error left from an earlier selection.
                        RestoreErrorMessage = string.Empty;
                    }
                    OnPropertyChanged(() => BackupPath);
                    OnPropertyChanged(() => EnableRunRestoreButton);
                }
            }
        }

        public bool IsRestoreSuccess
        {
            get { return _isRestoreSuccess; }
            set
            {
                if (_isRestoreSuccess != value)
                {
                    _isRestoreSuccess = value;
                    OnPropertyChanged(() => IsRestoreSuccess);
                }
            }
        }

        public bool IsRestoreEnabled
        {
            get { return _isRestoreEnabled; }
            set
            {
                if (_isRestoreEnabled != value)
                {
                    _isRestoreEnabled = value;
                    OnPropertyChanged(() => IsRestoreEnabled);
                    RestoreCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool EnableRunRestoreButton
        {
            get { return _enableRunRestoreButton; }
            set
            {
                // Unlike the other setters, this one raises the change notification even when the
                // value is unchanged.
                _enableRunRestoreButton = value;
                OnPropertyChanged(() => EnableRunRestoreButton);
            }
        }

        public DelegateCommand RestoreCommand { get; set; }

        public DelegateCommand BrowseBackupFileCommand { get; set; }

        private bool PackageExistOnBackupPath()
        {
            if (!File.Exists(_backupPath))
            {
                RestoreErrorMessage = CultureResources.GetTranslatedString("Restore_BackupZipNotExist");
                return false;
            }

            return true;
        }

        private bool IsSupportedBackup()
        {
            try
            {
                // Any failure while opening or reading the archive, such as a file that is not a
                // zip or a version string that does not parse, is reported as
                // Restore_BackupPackageError.
                using (var zipFileStream = File.OpenRead(_backupPath))
                using (var zipArchive = new ZipArchive(zipFileStream))
                {
                    var metaInfoEntry = GetMetainfoEntry(zipArchive);
                    if (metaInfoEntry != null && new Version(GetClientVersion(metaInfoEntry)) < new Version("1.6"))
                    {
                        RestoreErrorMessage = CultureResources.GetTranslatedString("Restore_BackupOlderThanSupported");
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                RestoreErrorMessage = CultureResources.GetTranslatedString("Restore_BackupPackageError");
                return false;
            }
        }

        private string GetClientVersion(ZipArchiveEntry entry)
        {
            using (var entryStream = entry.Open())
            using (var reader = new StreamReader(entryStream))
            {
                // Only the first line is read, and the first run of four digit groups separated by
                // single characters is taken. No match gives an empty string, which makes the
                // Version constructor in IsSupportedBackup throw, and an empty entry makes
                // ReadLine return null and Match throw.
                var line = reader.ReadLine();
                var regex = new Regex(@"\d+.\d+.\d+.\d+");
                return regex.Match(line).Value;
            }
        }

        private ZipArchiveEntry GetMetainfoEntry(ZipArchive archive)
        {
            // Matches the info file at the archive root, or under _metainfo with a backslash
            // separator, ignoring case.
            return archive.Entries.FirstOrDefault(x => string.Equals(x.FullName, "backup.info", StringComparison.OrdinalIgnoreCase)
                || string.Equals(x.FullName, @"_metainfo\backup.info", StringComparison.OrdinalIgnoreCase));
        }

        private async void RestoreCommandExecute()
        {
            // State is reset before the confirmation prompt, so declining still clears the
            // previous result and error.
            IsBusy = true;
            IsRestoreSuccess = false;
            RestoreErrorMessage = string.Empty;
            IsLegacyBackup = false;

            try
            {
                // Needs a confirmation function to have been assigned in ShowDialogHelper. A
                // declined prompt returns here, and the outer finally still clears IsBusy.
                if (ShowDialogHelper.ShowMessageConfirmation(CultureResources.GetTranslatedString("Restore_BackupSuggestion"),
                        CultureResources.GetTranslatedString("DialogTitle_Warning")) == false) return;

                // The client is restarted afterwards only if this call reports that it was
                // stopped, while the server is always restarted.
                var clientWasStopped = _adveonServiceController.StopClient();
                _adveonServiceController.StopServer();
                try
                {
                    // Conversion sets ConvertedBackupPath, which DoRestore then restores. An
                    // exception from either step skips the rest and reaches the outer catch after
                    // the services are restarted.
                    await ConvertLegacyBackup();
                    await DoRestore();
                }
                finally
                {
                    _adveonServiceController.StartServer();
                    if (clientWasStopped)
                    {
                        _adveonServiceController.StartClient();
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions from conversion and restore arrive here with their error message
                // already set; this adds the Restore_Failed notification.
                IsRestoreSuccess = false;
                _notificationService.NotifyOperationFinished(CultureResources.GetTranslatedString("Restore_Failed"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void BrowseBackupFileCommandExecute()
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = CultureResources.GetTranslatedString("Restore_BrowseFile_Zip") + "|*.zip"
            };

            // Cancelling leaves the path unchanged. Choosing the same file again does not
            // revalidate it, because the BackupPath setter ignores an equal value.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                BackupPath = openFileDialog.FileName;
            }
        }

        private Task DoRestore()
        {
            // Runs the restore on a background task. Success is set only when Restore returns, and
            // a failure is logged and rethrown so the awaiting command sees it.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    _backupService.Restore(ConvertedBackupPath);
                    IsRestoreSuccess = true;
                }
                catch (Exception ex)
                {
                    RestoreErrorMessage = ex.Message;
                    IsRestoreSuccess = false;
                    BackupEventSource.Log.Warn("Restore", ex);
                    throw;
                }
            });
        }

        private async Task ConvertLegacyBackup()
        {
            await Task.Factory.StartNew(() =>
            {
                // The progress scale has four steps. Only the legacy path reports steps 1 and 2,
                // and the finally block ends the notification on every outcome.
                const int conversionSteps = 4;
                _notificationService.NotifyOperationStarted(CultureResources.GetTranslatedString("Restore_LegacyBackupCheckStarted"), conversionSteps);
                try
                {
                    var backupConverter = new BackupConverter();
                    // Defaults to the chosen file, so a non-legacy backup is restored as it is.
                    ConvertedBackupPath = BackupPath;
                    if (backupConverter.IsLegacyBackup(BackupPath))
                    {
                        _notificationService.NotifyOperationProgress(CultureResources.GetTranslatedString("Restore_BackupUpgradeStarted"), 1);
                        ConvertedBackupPath = backupConverter.Convert(BackupPath);
                        IsLegacyBackup = true;
                        _notificationService.NotifyOperationProgress(CultureResources.GetTranslatedString("Restore_BackupUpgradeFinished"), 2);
                    }
                    else
                    {
                        IsLegacyBackup = false;
                    }
                }
                catch (UnauthorizedAccessException unauthorizedAccessException)
                {
                    // This specific catch must come before the general one. It shows a localized
                    // message and logs at error level, while other failures show the raw exception
                    // message and log as a warning.
                    RestoreErrorMessage = CultureResources.GetTranslatedString("Restore_UnauthorizedAccessDuringUpgrade");
                    BackupEventSource.Log.Error("Restore", unauthorizedAccessException);
                    IsRestoreSuccess = false;
                    throw;
                }
                catch (Exception ex)
                {
                    RestoreErrorMessage = ex.Message;
                    IsRestoreSuccess = false;
                    BackupEventSource.Log.Warn("Restore", ex);
                    throw;
                }
                finally
                {
                    _notificationService.NotifyOperationFinished(CultureResources.GetTranslatedString("Restore_LegacyBackupCheckFinished"));
                }
            });
        }

        protected override string GetHelpId()
        {
            // Empty until AdminClientHelpIdMap.LoadHelpConfig has run.
            return AdminClientHelpIdMap.Restore_DB_Doc;
        }
    }
}
