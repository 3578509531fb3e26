/*
 * Installs and removes packages by copying a .nupkg archive from a source repository into a local
 * repository and, optionally, extracting the archive's content folder into a destination
 * directory. Install first uninstalls every local version with the same id, then extracts the
 * content and copies the archive. Uninstall opens the locally stored archive to learn which
 * content entries to delete, removes them, then deletes the archive. PackageInstallationContext
 * holds the derived paths and flags for one id and version, and both public operations build one
 * before acting. Each step is reported through PackageInstallerEventSource.Logger.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Pkg.Repository;

namespace Eldatix.CD.Manager.Pkg.Installer
{
    public partial class PackageInstaller : IPackageInstaller
    {
        /// <summary>
        /// Installed archives are copied into this repository's Source directory. It is also
        /// searched to find what to uninstall.
        /// </summary>
        public IPackageRepository LocalPackageRepository { get; }
        /// <summary>
        /// Searched for the exact id and version when installing; the archive is read from its
        /// Source directory.
        /// </summary>
        public IPackageRepository SourcePackageRepository { get; }

        public PackageInstaller(string sourcePath, string localPath)
        {
            LocalPackageRepository = PackageRepository.FromLocalPath(localPath);
            SourcePackageRepository = PackageRepository.FromLocalPath(sourcePath);
        }

        /// <summary>
        /// Computes, once per call, where one package's archive and content go, and performs the
        /// file operations for that id and version.
        /// </summary>
        private class PackageInstallationContext
        {
            private const string ContentFolder = "content";

            private readonly string _destinationNupkgFullName;
            private readonly string _destinationContentDirectory;
            private readonly string _destinationDirectory;
            private readonly bool _shouldProcessContent;
            private readonly bool _useDedicatedSubfolder;

            public PackageInstallationContext(string id, Version version, string rootDestinationDir, bool useDedicatedSubfolder, string localRepositoryDir, bool toBeDeployed)
            {
                Id = id;
                Version = version;
                _useDedicatedSubfolder = useDedicatedSubfolder;
                _destinationDirectory = rootDestinationDir;
                // Content is only extracted or removed when a destination is given and
                // toBeDeployed is true. Otherwise only the .nupkg copy in the local repository is
                // touched.
                _shouldProcessContent = rootDestinationDir != null && toBeDeployed;
                _destinationContentDirectory = GetDestinationContentDirectory(rootDestinationDir, useDedicatedSubfolder, id, version);
                _destinationNupkgFullName = GetDestinationNupkgName(localRepositoryDir, id, version);
            }

            private static string GetDestinationNupkgName(string localRepositoryDir, string id, Version version)
            {
                return Path.Combine(localRepositoryDir, GetPackageFileName(id, version));
            }

            /// <summary>
            /// Example: "D:\app", true, "Foo", 1.2 gives "D:\app\Foo.1.2"; with false it gives
            /// "D:\app"; a null destination gives null.
            /// </summary>
            private static string GetDestinationContentDirectory(string destinationDirectory, bool useDedicatedSubfolder, string id, Version version)
            {
                if (destinationDirectory == null)
                {
                    return null;
                }

                if (!useDedicatedSubfolder)
                {
                    return destinationDirectory;
                }

                return Path.Combine(destinationDirectory, GetPackageDirectoryName(id, version));
            }

            public string Id { get; }
            public Version Version { get; }

            public void UninstallContent(ZipArchive zipArchive)
            {
                if (!_shouldProcessContent)
                {
                    return;
                }
                PackageInstallerEventSource.Logger.UninstallPackageContent(Id, Version?.ToString());
                // A dedicated subfolder belongs to this package alone, so it is deleted whole. A
                // shared destination only loses the directories and files that the archive's
                // content folder lists.
                if (_useDedicatedSubfolder)
                {
                    DirectoryHelper.DeleteDirectory(_destinationContentDirectory);
                }
                else if (zipArchive != null)
                {
                    foreach (var dir in GetContentDirectories(zipArchive))
                    {
                        var dirPath = Path.Combine(_destinationDirectory, dir);
                        // Listed paths that resolve outside the destination are skipped rather
                        // than deleted.
                        if (IsInsideDirectory(_destinationDirectory, dirPath))
                        {
                            DirectoryHelper.DeleteDirectory(dirPath);
                        }
                    }

                    foreach (var dir in GetContentFiles(zipArchive))
                    {
                        var filePath = Path.Combine(_destinationDirectory, dir);
                        if (IsInsideDirectory(_destinationDirectory, filePath))
                        {
                            DirectoryHelper.DeleteFile(filePath);
                        }
                    }

                    // Removes every *.log file under the destination, in all subdirectories,
                    // whether or not it came from this package.
                    DeleteTemporaryFiles(_destinationDirectory);
                }
                else
                {
                    // Without an archive there is no list of owned files, so only the warning and
                    // the log-file cleanup happen.
                    PackageInstallerEventSource.Logger.PackageNotFound("Uninstall content", $"{Id} {Version}", _destinationDirectory);
                    DeleteTemporaryFiles(_destinationDirectory);
                }
            }

            /// <summary>
            /// Runs even when content processing is off, so the archive copy is always removed.
            /// </summary>
            public void UninstallNupkg()
            {
                PackageInstallerEventSource.Logger.UninstallPackageNupkg(Id, Version?.ToString());
                DirectoryHelper.DeleteFile(_destinationNupkgFullName);
            }

            public void InstallContent(ZipArchive zipArchive)
            {
                if (!_shouldProcessContent)
                {
                    return;
                }

                try
                {
                    // Clears the target first, using this same archive's listing or the whole
                    // subfolder, before writing any entry.
                    UninstallContent(zipArchive);
                    PackageInstallerEventSource.Logger.InstallPackageContent(Id, Version?.ToString());
                    foreach (var zipArchiveEntry in zipArchive.GetEntriesInDirectoryRecursive(ContentFolder))
                    {
                        var path = zipArchiveEntry.GetFilePathRelativeToFolder(ContentFolder);
                        // Entry paths are percent-decoded before use; for example, "my%20file.txt"
                        // becomes "my file.txt". The containment check below therefore sees the
                        // decoded path.
                        var targetPath = Path.Combine(_destinationContentDirectory, Uri.UnescapeDataString(path));
                        try
                        {
                            // A decoded path such as "../x" resolves outside the content directory
                            // and is rejected before anything is written.
                            if (!IsInsideDirectory(_destinationContentDirectory, targetPath))
                            {
                                throw new InvalidDataException("Entry path points outside of the destination directory.");
                            }
                            DirectoryHelper.EnsureDirectoryExists(Path.GetDirectoryName(targetPath), false);
                            zipArchiveEntry.ExtractToFile(targetPath, true);
                        }
                        catch (Exception outerException)
                        {
                            // Wraps the failure with the entry name and target path; the outer
                            // catch then logs it.
                            throw new Exception("Failed to extract entry from zip: '" + zipArchiveEntry.FullName + "' to " + targetPath + "!", outerException);
                        }
                    }
                }
                catch (Exception e)
                {
                    PackageInstallerEventSource.Logger.ExtractPackageContentFailed(e.ToString(), $"{Id} {Version}", _destinationContentDirectory);
                    // A bare throw rethrows with the original stack, after the error event has
                    // been logged.
                    throw;
                }
            }

            public void InstallNupkg(string sourceNupkgFile)
            {
                PackageInstallerEventSource.Logger.InstallPackageNupkg(Id, Version?.ToString());
                DirectoryHelper.CopyFile(sourceNupkgFile, _destinationNupkgFullName, true);
            }

            private void DeleteTemporaryFiles(string path)
            {
                if (Directory.Exists(path))
                {
                    foreach (var tempFile in Directory.EnumerateFiles(path, "*.log", SearchOption.AllDirectories))
                    {
                        DirectoryHelper.DeleteFile(tempFile);
                    }
                }
            }

            private static bool IsInsideDirectory(string baseDirectory, string path)
            {
                // Appending a separator stops a sibling from matching a shared prefix. For
                // example, "C:\dest2\a" does not start with "C:\dest\". The comparison ignores
                // case, and the base directory itself does not count as inside.
                var fullBase = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }

            private static string GetPackageFileName(string id, Version version)
            {
                // For example, "Foo" and version 1.2.0 give "Foo.1.2.0.nupkg", the name under
                // which the archive is stored in the local repository.
                return $"{id}.{version}.nupkg";
            }

            private static string GetPackageDirectoryName(string id, Version version)
            {
                return $"{id}.{version}";
            }

            private static System.Collections.Generic.IEnumerable<string> GetContentFiles(ZipArchive zipArchive)
            {
                return zipArchive.GetFilesInDirectory(ContentFolder);
            }

            private static System.Collections.Generic.IEnumerable<string> GetContentDirectories(ZipArchive zipArchive)
            {
                return zipArchive.GetDirectoriesInDirectory(ContentFolder);
            }
        }

        public void Install(string id, Version version, bool toBeDeployed, string destinationDir, bool useDedicatedSubfolder)
        {
            PackageInstallerEventSource.Logger.InstallPackage(id, version?.ToString());
            var context = new PackageInstallationContext(id, version, destinationDir, useDedicatedSubfolder, LocalPackageRepository.Source, toBeDeployed);

            // Every installed version of this id is removed first, including the same version.
            // Each removal uses this call's destination and subfolder settings.
            foreach (var item in LocalPackageRepository.GetPackages().Where(x => x.Id == id))
            {
                Uninstall(item.Id, item.Version, destinationDir, useDedicatedSubfolder);
            }

            InstallPackage(context);
        }

        public void Uninstall(string id, Version version, string destinationDir, bool useDedicatedSubfolder)
        {
            PackageInstallerEventSource.Logger.UninstallPackage(id, version?.ToString());
            // toBeDeployed is passed as true, so content is removed whenever destinationDir is
            // non-null.
            var context = new PackageInstallationContext(id, version, destinationDir, useDedicatedSubfolder, LocalPackageRepository.Source, true);
            UninstallPackage(context);
        }

        public bool IsInstalled(string packageId, Version packageVersion)
        {
            return LocalPackageRepository.Exists(packageId, packageVersion);
        }

        private void InstallPackage(PackageInstallationContext pic)
        {
            // Passing the same version as both bounds asks for that exact version only.
            var sourcePackage = SourcePackageRepository.FindPackage(pic.Id, pic.Version, pic.Version);
            if (sourcePackage == null)
            {
                throw new Exception($"Package id: {pic.Id}, version: {pic.Version} not found in source!");
            }

            string sourceNupkgFile = Path.Combine(SourcePackageRepository.Source, sourcePackage.FileName);
            using (Stream stream = File.OpenRead(sourceNupkgFile))
            {
                using (var zipArchive = new ZipArchive(stream))
                {
                    // Content is extracted before the archive is copied. If extraction throws, the
                    // local repository does not receive the new archive.
                    pic.InstallContent(zipArchive);
                    pic.InstallNupkg(sourceNupkgFile);
                }
            }
        }

        private void UninstallPackage(PackageInstallationContext pic)
        {
            // The installed archive is looked up to learn which content entries to delete.
            var localPackage = LocalPackageRepository.FindPackage(pic.Id, pic.Version, pic.Version);
            if (localPackage != null)
            {
                using (var stream = File.OpenRead(Path.Combine(LocalPackageRepository.Source, localPackage.FileName)))
                {
                    using (var zipArchive = new ZipArchive(stream))
                    {
                        pic.UninstallContent(zipArchive);
                    }
                }
            }
            else
            {
                // No archive is installed for this id and version, so content removal proceeds
                // without a listing.
                pic.UninstallContent(null);
            }
            // The archive is deleted last, because the content removal above needs to read it.
            pic.UninstallNupkg();
        }
    }
}
