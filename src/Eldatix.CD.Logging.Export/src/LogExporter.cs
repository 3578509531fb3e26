/*
 * Collects diagnostic log files into a zip archive, either through a save dialog or straight into
 * a caller-supplied stream. Both paths run GetAllLogs on a task-pool task, which fills one archive
 * in a fixed order: test results text, recent installer logs from the temp folder, the SQL setup
 * summary, then either the caller-given log folders or the client and server logs found under the
 * install root. Client log folders come from the log4net appender settings in the client's
 * .exe.config. Every file is copied through CreateEntryFromFileStream, and most per-file failures
 * are swallowed so one unreadable log does not stop the export.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Win32;
using Eldatix.CD.Deployment.Metadata;

namespace Eldatix.CD.Logging.Export
{
    /// <summary>
    /// Callback for UI-export progress; auxiliaryData carries the saved archive path only with
    /// Archived.
    /// </summary>
    public delegate void LogExporterProgressAction(LogExporterProgress progress, string auxiliaryData = null);

    /// <summary>
    /// Stages reported by the UI export, in this order; the stream-based exports report none of
    /// them.
    /// </summary>
    public enum LogExporterProgress
    {
        PromptingArchiveName,
        Collecting,
        Collected,
        Archived
    }

    public static class LogExporter
    {
        /// <summary>
        /// Top-level folder names used for entries inside the archive.
        /// </summary>
        private const string ClientAndBridgeLogFolder = "Client";
        private const string ServerLogFolder = "Server";
        private const string InstallationLogFolder = "Installation";
        private const string SqlLogFolder = "SQL";

        public static Task<string> ExportLogsUiAsync(string fileFilter, string dialogTitle, string brandName, bool openFolder = false, LogExporterProgressAction onLogCollectionUpdated = null)
        {
            // Passes no test text and no app log folders, so GetAllLogs falls back to client and
            // server discovery.
            return ExportLogsUiAsync(fileFilter, dialogTitle, brandName, null, null, openFolder, onLogCollectionUpdated);
        }

        public static async Task<string> ExportLogsUiAsync(string fileFilter, string dialogTitle, string brandName, string testLogs, IEnumerable<string> adveonAppLogs, bool openFolder, LogExporterProgressAction onLogCollectionUpdated)
        {
            onLogCollectionUpdated?.Invoke(LogExporterProgress.PromptingArchiveName);
            var saveFileDialog = new SaveFileDialog
            {
                Filter = fileFilter,
                Title = dialogTitle,
                FileName = brandName + "_logs_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip"
            };

            // ShowDialog returns a nullable bool, so both cancel (false) and null are treated as
            // no selection and yield an empty string.
            if (saveFileDialog.ShowDialog() != true)
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(saveFileDialog.FileName))
            {
                return string.Empty;
            }

            onLogCollectionUpdated?.Invoke(LogExporterProgress.Collecting);

            // The archive is built in a temp file first, so the chosen destination is only
            // replaced once collection has finished.
            var tempFileFullName = Path.GetTempFileName();
 
            // The stream must be closed before File.Move below, since an open handle would block
            // the move.
            using (FileStream outputStream = new FileStream(tempFileFullName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                await Task.Factory.StartNew(() => GetAllLogs(testLogs, adveonAppLogs, outputStream));
            }

            onLogCollectionUpdated?.Invoke(LogExporterProgress.Collected);

            // File.Move does not overwrite, so an existing file at the chosen name is deleted
            // first.
            if (File.Exists(saveFileDialog.FileName))
            {
                File.Delete(saveFileDialog.FileName);
            }
            File.Move(tempFileFullName, saveFileDialog.FileName);

            onLogCollectionUpdated?.Invoke(LogExporterProgress.Archived, saveFileDialog.FileName);

            if (openFolder && !String.IsNullOrEmpty(saveFileDialog.FileName))
            {
                // Opens Explorer with the new archive selected.
                Process.Start("explorer.exe", string.Format("/select,\"{0}\"", saveFileDialog.FileName));
            }

            return saveFileDialog.FileName;
        }

        public static Task ExportLogsAsync(Stream outputStream)
        {
            return ExportLogsWithTestAsync(outputStream, null, null);
        }

        public static Task ExportLogsWithTestAsync(Stream outputStream, string testLogs, IEnumerable<string> adveonAppLogs)
        {
            // Writes into the caller's stream, which stays open afterwards because the archive is
            // created with leaveOpen set.
            return Task.Factory.StartNew(() => GetAllLogs(testLogs, adveonAppLogs, outputStream));
        }

        private static void GetAllLogs(string testLogs, IEnumerable<string> adveonAppLogs, Stream outputStream)
        {
            // leaveOpen is true, so disposing the archive writes the zip directory but leaves
            // closing the stream to the caller.
            using (var archive = new ZipArchive(outputStream, ZipArchiveMode.Create, true))
            {
                // Append the test results if they are not empty
                GetTestLogs(archive, testLogs);

                // Installer first
                GetInstallerLogs(archive);

                // MSSQL Installer logs
                GetMsSqlSetupLog(archive);

                // Caller-given folders replace the client/server discovery entirely.
                if (adveonAppLogs != null && adveonAppLogs.Any())
                {
                    GetAdveonAppLogs(archive, adveonAppLogs, null);
                }
                else // Client/server by installation roots
                {
                    GetClientLogs(archive);
                    AddServerLogs(archive);
                }
            }
        }

        private static void GetTestLogs(ZipArchive archive, string testLogs)
        {
            if (!(string.IsNullOrWhiteSpace(testLogs)))
            {
                // Stored as a single text entry at the archive root.
                using (var writer = new StreamWriter(archive.CreateEntry("test_results.txt").Open()))
                {
                    writer.WriteLine(testLogs);
                }
            }
        }

        private static void GetInstallerLogs(ZipArchive archive)
        {
            try
            {
                var tempPath = Path.GetTempPath();
                const int maximumNumberInstallationLogs = 20;
                // Up to 20 newest files per pattern are taken from the user's temp folder, plus
                // the single newest updatecheck.log.
                var appManagerLogs = GetLogFilesByPattern(tempPath, "Application Manager*.log", maximumNumberInstallationLogs);
                var installLogs = GetLogFilesByPattern(tempPath, "CD.Manager_*.log", maximumNumberInstallationLogs);
                var updateCheckerFile = GetLogFilesByPattern(tempPath, "updatecheck.log", 1);

                foreach (var logFile in appManagerLogs.Union(installLogs).Union(updateCheckerFile))
                {
                    try
                    {
                        var sourcePath = logFile.FullName;
                        var entryName = $"{InstallationLogFolder}\\{logFile.Name}";

                        CreateEntryFromFileStream(archive, entryName, sourcePath);
                    }
                    catch (Exception)
                    {
                        // don't fail the complete export for missing files
                    }
                }
            }
            catch (Exception)
            {
                // don't fail the complete export for missing files
            }
        }

        private static IEnumerable<FileInfo> GetLogFilesByPattern(string folder, string pattern, int firstX)
        {
            // Ordered by creation time, newest first; with 25 matches and firstX of 20, the 5
            // oldest are dropped.
            return Directory.GetFiles(folder, pattern)
                .Select(x => new FileInfo(x)).OrderByDescending(x => x.CreationTimeUtc).Take(firstX);
        }

        /// <summary>
        /// Only top-level files written in the last 7 days are taken from each folder; a missing or
        /// unreadable folder is skipped.
        /// </summary>
        private static void GetAdveonAppLogs(ZipArchive archive, IEnumerable<string> adveonAppLogs, string destFolder)
        {
            foreach (var logFolder in adveonAppLogs)
            {
                try
                {
                    foreach (var logFile in Directory.GetFiles(logFolder, "*.*", SearchOption.TopDirectoryOnly)
                        .Select(x => new FileInfo(x)).Where(x => x.LastWriteTimeUtc.AddDays(7) > DateTime.UtcNow))
                    {
                        // add back to the archive maintaining folder structure
                        try
                        {
                            var sourcePath = logFile.FullName;
                            // With no destFolder the entry keeps the source path minus its root,
                            // so "C:\Logs\app.log" becomes "Logs\app.log"; otherwise it is
                            // destFolder plus the bare file name.
                            var entryName = string.IsNullOrEmpty(destFolder) ? sourcePath.Substring(Path.GetPathRoot(sourcePath).Length) : Path.Combine(destFolder, logFile.Name);

                            CreateEntryFromFileStream(archive, entryName, sourcePath);
                        }
                        catch (Exception)
                        {
                            // don't fail the complete export for missing files
                            continue;
                        }
                    }
                }
                catch (Exception)
                {
                    // don't fail the complete export for missing folders
                }
            }
        }

        private static void GetMsSqlSetupLog(ZipArchive archive)
        {
            string logPath = null;

            try
            {
                // 64Bit
                if (Environment.Is64BitOperatingSystem)
                {
                    // On 64-bit systems the registry lookup is tried first; a null result falls
                    // through to the fixed Program Files path.
                    logPath = ExtractSqlLogPathFromRegistry("Summary.txt");
                }


                // 32Bit
                logPath = logPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                              "Microsoft SQL Server\\120\\Setup Bootstrap\\Log\\",
                              "Summary.txt");

                // A missing summary file is not an error; nothing is added.
                if (File.Exists(logPath))
                {
                    var entryPath = Path.Combine(SqlLogFolder, "Summary.txt");
                    CreateEntryFromFileStream(archive, entryPath, logPath);
                }
            }
            catch (PlatformNotSupportedException) { }
        }

        /// <summary>
        /// Derives the setup log path from the uninstall string's folder by cutting it just after
        /// "Setup Bootstrap" and appending Log and the file name.
        /// </summary>
        private static string ExtractSqlLogPathFromRegistry(string summaryFileName)
        {
            var registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // Returns null when this uninstall key is not present.
            registryKey = registryKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Microsoft SQL Server SQLServer2014");

            if (registryKey == null)
                return null;

            // Quotes around the uninstall command are stripped so GetDirectoryName sees a plain
            // path.
            var uninstallMsiPath = registryKey.GetValue("UninstallString").ToString().Trim('\"');

            uninstallMsiPath = Path.GetDirectoryName(uninstallMsiPath) ?? "";

            var index = uninstallMsiPath.LastIndexOf(
                @"Setup Bootstrap",
                StringComparison.InvariantCultureIgnoreCase);
            // Returns null when "Setup Bootstrap" is not found (-1) or sits at the very start.
            if (index <= 0)
                return null;

            // 15 is the length of "Setup Bootstrap"; e.g. "X:\A\Setup Bootstrap\B" gives
            // "X:\A\Setup Bootstrap\Log\Summary.txt".
            var fileLocation = Path.Combine(uninstallMsiPath.Substring(0, index + 15), "Log", summaryFileName);
            return fileLocation;
        }

        private static void AddServerLogs(ZipArchive zipArchive)
        {
            // if we can't get the server logs no point continuing
            var installRoot = GetInstallRoot();
            if (installRoot == null)
            {
                return;
            }

            // Server logs are read from the Logs folder directly under the install root.
            var logDir = new DirectoryInfo(Path.Combine(installRoot, "Logs"));
            AddDirectoryContentsToArchive(zipArchive, logDir, ServerLogFolder);
        }

        /// <summary>
        /// Recursively mirrors a directory tree under the destination prefix, e.g. Logs\Sub\a.log
        /// becomes "Server\Sub\a.log".
        /// </summary>
        private static void AddDirectoryContentsToArchive(ZipArchive zipArchive, DirectoryInfo sourceDir, string destination)
        {
            if (!Directory.Exists(sourceDir.FullName))
            {
                return;
            }

            foreach (var file in sourceDir.GetFiles())
            {
                try
                {
                    CreateEntryFromFileStream(zipArchive,
                        Path.Combine(destination, file.Name),
                        file.FullName);
                }
                catch
                {
                    // ignore issues with a file, collect what we can
                }
            }

            foreach (var subDir in sourceDir.GetDirectories())
            {
                // Each subfolder name is appended to the prefix, keeping the folder structure
                // inside the archive.
                AddDirectoryContentsToArchive(zipArchive, subDir, Path.Combine(destination, subDir.Name));
            }

            return;
        }

        private static void GetClientLogs(ZipArchive zipArchive)
        {
            var logDirs = GetClientLogDirs();
            // Client log folders are flattened into the Client folder, keeping only file names.
            GetAdveonAppLogs(zipArchive, logDirs, ClientAndBridgeLogFolder);
        }

        private static IEnumerable<string> GetClientLogDirs()
        {
            // if we can't get the client logs no point continuing
            var installRoot = GetInstallRoot();
            if (installRoot == null)
            {
                return Enumerable.Empty<string>();
            }


            // Log folders are read from the client application's config file under the install
            // root.
            return ParseLogFolders(Path.Combine(installRoot, @"Client\AP.Presentation.Application.exe.config"));
        }

        private static IEnumerable<string> ParseLogFolders(string configFilePath)
        {
            try
            {
                // collect the log folders specified in the local .exe.config
                var configDoc = XElement.Parse(File.ReadAllText(configFilePath));
                var parser = new Log4NetConfigParser(configDoc);

                return parser.GetLogFileFolders();
            }
            catch
            {
                // A missing or unparsable config yields no folders, so no client logs are added.
                return new List<string>();
            }
        }

        private static void CreateEntryFromFileStream(this ZipArchive archive, string entryName, string filePath)
        {
            var entry = archive.CreateEntry(entryName, CompressionLevel.Optimal);
            // Keeps the source file's local last-write time on the entry.
            entry.LastWriteTime = File.GetLastWriteTime(filePath);

            // FileShare.ReadWrite lets files still held open for writing by a running logger be
            // read.
            using (var logFileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var logFileReader = new StreamReader(logFileStream))
            using (var zipWriter = new StreamWriter(entry.Open()))
            {
                // The whole file is read into memory as text and written to the entry through a
                // StreamWriter.
                zipWriter.Write(logFileReader.ReadToEnd());
            }
        }

        private static string GetInstallRoot()
        {
            // Any failure to resolve the install root becomes null, which makes the client and
            // server collectors add nothing.
            try
            {
                return DeploymentEnvironment.InstallRoot;
            }
            catch
            {
                return null;
            }
        }
    }
}
