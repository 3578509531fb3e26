/*
 * Contract for backing up a chosen type into a root folder for a requester, restoring from a path,
 * and checking availability.
 */
using Eldatix.CD.Admin.Client.Models;

namespace Eldatix.CD.Admin.Client.Services
{
    public interface IBackupService
    {
        string Backup(string backupRootPath, string requestedBy, BackupType backupType);

        void Restore(string backupPath);

        bool IsBackupRestoreAvailable();
    }
}
