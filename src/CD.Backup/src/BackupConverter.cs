/*
 * Rewrites an older backup zip into the current layout and returns the path of a new zip created
 * in the same folder as the input. Convert opens the source archive and picks one of two paths.
 * Archives with entries under DatabaseBackup are unpacked into an Adveon.Server.Role documents
 * folder, with their database backups renamed and a fresh backup.info written. Other archives are
 * copied entry by entry, with any Adveon.bak renamed to ToolLibrary.bak. Both paths write into a
 * BackupFile's working directory, which PackBackup zips and disposal deletes.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Eldatix.CD.Backup
{
    public class BackupConverter
    {
        /// <summary>
        /// The BackupFile is disposed after PackBackup returns, so its working directory is removed
        /// and only the packed zip remains. An archive with neither layout takes the second branch
        /// and is copied through unchanged.
        /// </summary>
        public string Convert(string backupPath)
        {
            using (var backupFile = new BackupFile(Path.GetDirectoryName(backupPath), "Upgraded"))
            {
                using (var legacyBackup = ZipFile.OpenRead(backupPath))
                {
                    if (IsLegacyBackup(legacyBackup))
                    {
                        ConvertLegacyBackup(backupFile, legacyBackup);
                    }
                    else
                    {
                        ConvertAdveonBackup(backupFile, legacyBackup);
                    }
                }

                return backupFile.PackBackup();
            }
        }

        private void ConvertAdveonBackup(BackupFile newBackup, ZipArchive legacyBackup)
        {
            foreach (var entry in legacyBackup.Entries)
            {
                // Any entry named Adveon.bak, in any folder and any letter case, is written to the
                // root as ToolLibrary.bak. ExtractToFile does not overwrite, so a second such
                // entry throws IOException.
                if (IsAdveonDababaseBackup(entry))
                {
                    entry.ExtractToFile(Path.Combine(newBackup.GetBackupDirectory(), "ToolLibrary.bak"));
                }
                else
                {
                    var fileName = GetEntryDestinationPath(newBackup.GetBackupDirectory(), entry);
                    var dirName = Path.GetDirectoryName(fileName);
                    if (!Directory.Exists(dirName))
                    {
                        Directory.CreateDirectory(dirName);
                    }

                    // Directory entries have an empty Name, so for them only the folder above is
                    // created.
                    if (entry.Name.Length > 0)
                    {
                        entry.ExtractToFile(fileName);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves an entry's path under the destination and rejects any path that leaves it. The
        /// appended separator stops a sibling folder sharing the prefix from passing. With base
        /// C:\b\Up\, the entry ..\Up2\x.txt resolves to C:\b\Up2\x.txt, which does not start with
        /// C:\b\Up\, so IOException is thrown.
        /// </summary>
        private static string GetEntryDestinationPath(string destinationDirectory, ZipArchiveEntry entry)
        {
            var baseDirectory = Path.GetFullPath(destinationDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(baseDirectory, entry.FullName));
            if (!fullPath.StartsWith(baseDirectory, System.StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Extracting zip entry '" + entry.FullName + "' would have resulted in a file outside the backup directory.");
            }

            return fullPath;
        }

        private void ConvertLegacyBackup(BackupFile newBackup, ZipArchive legacyBackup)
        {
            // GetEntry matches the full name exactly, backslash included. Adveon.bak is renamed to
            // ToolLibrary.bak on the way out.
            legacyBackup.GetEntry(@"DatabaseBackup\Adveon.bak").ExtractToFile(Path.Combine(newBackup.GetBackupDirectory(), "ToolLibrary.bak"));
            legacyBackup.GetEntry(@"DatabaseBackup\AP.bak").ExtractToFile(Path.Combine(newBackup.GetBackupDirectory(), "AP.bak"));

            string extractedResourcesDestination = Path.GetFullPath($@"{newBackup.GetBackupDirectory()}{Path.DirectorySeparatorChar}Adveon.Server.Role{Path.DirectorySeparatorChar}");
            bool isPartialBackup = IsPartialBackup(legacyBackup);

            var documentsDestination = Path.GetFullPath(extractedResourcesDestination + Path.Combine("Documents", "Default"));
            Directory.CreateDirectory(documentsDestination);

            // The whole archive, database backups and metadata included, lands under
            // Documents\Default. Those copies are removed below because the databases already sit
            // at the root and CreateInfoFile writes a new backup.info.
            legacyBackup.ExtractToDirectory(documentsDestination);

            // delete non-needed directories
            var dirs2Delete = new[]
            {
                Path.Combine(documentsDestination, "DatabaseBackup"),
                Path.Combine(documentsDestination, "GEN"),
                Path.Combine(documentsDestination, "_MetaInfo")
            };

            foreach (var dir in dirs2Delete)
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }

            // The info file goes to Adveon.Server.Role\_MetaInfo, not into Documents, and keeps
            // the backup type read from the old archive.
            CreateInfoFile(isPartialBackup, extractedResourcesDestination);
        }

        public bool IsLegacyBackup(string backupPath)
        {
            using (var legacyBackup = ZipFile.OpenRead(backupPath))
            {
                if (IsLegacyBackup(legacyBackup))
                {
                    return true;
                }

                if (IsAdveonBackup(legacyBackup))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsAdveonBackup(ZipArchive backupArchive)
        {
            return backupArchive.Entries.Any(IsAdveonDababaseBackup);
        }

        private static bool IsAdveonDababaseBackup(ZipArchiveEntry zipEntry)
        {
            return string.Equals(Path.GetFileName(zipEntry.FullName), "Adveon.bak", System.StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// This StartsWith is case-sensitive and culture-aware. It matches any entry whose full
        /// name begins with DatabaseBackup, including a bare file of that name.
        /// </summary>
        private bool IsLegacyBackup(ZipArchive backupArchive)
        {
            return backupArchive.Entries.Any(x =>
            {
                return x.FullName.StartsWith("DatabaseBackup");
            });
        }

        /// <summary>
        /// Only the literal text Backup type: Full marks a full backup; any other content,
        /// including an empty file, counts as partial.
        /// </summary>
        private bool IsPartialBackup(ZipArchive legacyBackup)
        {
            using (var stream = legacyBackup.GetEntry(@"_MetaInfo\backup.info").Open())
            {
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                {
                    if (sr.ReadToEnd().Contains("Backup type: Full"))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the one-line format that BackupService.IsBackupVersionSupported parses. For a
        /// full backup this is Version: 1.0 Backup type: Full, from which that regex keeps 1.0.
        /// </summary>
        private void CreateInfoFile(bool isPartialBackup, string targetLocation)
        {
            string content = null;
            if (!isPartialBackup)
            {
                content = "Version: 1.0 Backup type: Full";
            }
            else
            {
                content = "Version: 1.0 Backup type: Partial";
            }

            var infoPath = Path.Combine(targetLocation, "_MetaInfo");
            Directory.CreateDirectory(infoPath);

            File.WriteAllText(Path.Combine(infoPath, "backup.info"), content);
        }
    }
}
