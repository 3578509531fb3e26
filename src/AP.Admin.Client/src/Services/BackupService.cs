using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Eldatix.CD.Admin.Client.Models;
using Eldatix.CD.Backup.Logging;

namespace Eldatix.CD.Admin.Client.Services
{
    /// <summary>
    /// Backs up and restores the installed databases and module data through the CD backup library.
    /// </summary>
    [Export(typeof(IBackupService))]
    public class BackupService : IBackupService
    {
        private readonly Backup.BackupService _backupService = new Backup.BackupService();

        /// <summary>
        /// Returns the path of the backup package written under backupRootPath.
        /// </summary>
        public string Backup(string backupRootPath, string requestedBy, BackupType backupType)
        {
            BackupEventSource.Log.Info("{0} backup requested by {1}", backupType, requestedBy);
            var startTime = DateTime.Now.AddSeconds(-1);
            switch (backupType)
            {
                case BackupType.Full:
                    _backupService.DoFullBackup(backupRootPath);
                    break;
                case BackupType.Partial:
                    _backupService.DoPartialBackup(backupRootPath);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(backupType), backupType, null);
            }

            return new DirectoryInfo(backupRootPath).GetFiles("*-" + backupType + ".zip")
                .Where(f => f.LastWriteTime >= startTime)
                .OrderByDescending(f => f.LastWriteTime)
                .Select(f => f.FullName)
                .FirstOrDefault();
        }

        public void Restore(string backupPath)
        {
            _backupService.DoRestore(backupPath);
        }

        public bool IsBackupRestoreAvailable()
        {
            return _backupService.IsBackupResotreAvailable();
        }
    }
}
