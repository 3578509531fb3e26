/*
 * Manages a timestamped working directory where a backup's files are gathered and then zipped. The
 * constructor creates Backup-<timestamp>-<type> under the root path, and the Add and CreateFolder
 * methods write into it. PackBackup zips it to a same-named .zip in the root path, and Dispose
 * deletes the directory but leaves the zip.
 */
using System;
using System.IO;
using System.IO.Compression;
using Eldatix.CD.Backup.Logging;
using Eldatix.CD.Manager.Common.Helpers;

namespace Eldatix.CD.Backup
{
    internal class BackupFile : IDisposable
    {
        private readonly string _backupRootPath;
        private const string BakNameTemplate = "Backup-{0}-{1}";
        private const string BakNameDateFormat = "yyyy_MM_ddTHHmmss";
        private const string BackupFileExtension = ".zip";
        private string _backupTemp;

        public BackupFile(string backupRootPath, string backupType)
        {
            _backupRootPath = backupRootPath;
            CreateNewBackupFile(backupType);
        }

        public void AddFileToBackup(string fileToAddToBackup)
        {
            // Only the file name is kept, and File.Copy does not overwrite, so two sources with
            // the same file name cannot both be added.
            File.Copy(fileToAddToBackup, Path.Combine(_backupTemp, Path.GetFileName(fileToAddToBackup)));
        }

        public void AddStreamToBackup(Stream stream, string fileName)
        {
            using (var outputStream = File.OpenWrite(Path.Combine(_backupTemp, fileName)))
            {
                stream.CopyTo(outputStream);
            }
        }

        public void CreateFolderInBackup(string folderName)
        {
            Directory.CreateDirectory(Path.Combine(_backupTemp, folderName));
        }

        public string GetBackupDirectory()
        {
            return _backupTemp;
        }

        /// <summary>
        /// Must run before Dispose, since Dispose removes the directory being zipped.
        /// </summary>
        public string PackBackup()
        {
            string archiveFilePath = GetBackupFilePath();

            BackupEventSource.Log.Info("Creating backup package " + archiveFilePath);
            
            ZipFile.CreateFromDirectory(_backupTemp, archiveFilePath);
            return archiveFilePath;
        }

        private string GetBackupFilePath()
        {
            var backupName = new DirectoryInfo(_backupTemp).Name;
            // The timestamp format contains no dot, so ChangeExtension simply appends:
            // Backup-<timestamp>-Full becomes <root>\Backup-<timestamp>-Full.zip.
            return Path.GetFullPath(_backupRootPath + Path.DirectorySeparatorChar + Path.ChangeExtension(backupName, BackupFileExtension));
        }

        private void CreateNewBackupFile(string backupType)
        {
            string backupDir = string.Format(BakNameTemplate, DateTime.Now.ToString(BakNameDateFormat), backupType);
            _backupTemp = Path.GetFullPath(_backupRootPath + Path.DirectorySeparatorChar + backupDir);

            Directory.CreateDirectory(_backupTemp);
        }

        public void Dispose()
        {
            if (Directory.Exists(_backupTemp))
            {
                Directory.Delete(_backupTemp, true);
            }
        }
    }
}
