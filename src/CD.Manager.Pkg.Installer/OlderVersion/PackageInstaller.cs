/*
 * Installs, uninstalls and queries packages by pairing two views of the same folders. The Eldatix
 * repositories handle listing, existence checks and reading .nupkg streams, while a NuGet
 * PackageManager does the actual install and removal. Install first uninstalls every local version
 * of the id, then installs from the source and copies the package's content folder to the
 * destination. Uninstall deletes the copied content while the .nupkg is still present, because the
 * file list is read from it, then removes the package and forces away any leftover .nupkg file.
 * ClearCache runs an embedded nuget.exe to clear NuGet's local caches.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using NuGet;
using Eldatix.CD.Manager.Pkg.Repository;
using Path = System.IO.Path;

#endregion

namespace Eldatix.CD.Manager.Pkg.Installer
{
    public class PackageInstaller : IPackageInstaller
    {
        /// <summary>
        /// Built with the source folder as its source repository and the local folder as its
        /// install path; it performs installs and removals, while the Eldatix repositories are only
        /// read.
        /// </summary>
        private readonly NuGet.PackageManager _nugetPackageManager;
        /// <summary>
        /// Folder inside each package whose files are copied to, and later deleted from, the
        /// destination.
        /// </summary>
        private const string ContentFolder = "content";

        public Eldatix.CD.Manager.Pkg.Repository.IPackageRepository LocalPackageRepository { get; }

        public Eldatix.CD.Manager.Pkg.Repository.IPackageRepository SourcePackageRepository { get; }

        public PackageInstaller(string sourcePath, string localPath)
        {
            // The Eldatix wrappers and the NuGet manager are built from the same two paths so they
            // see the same packages; the NuGet side is given absolute paths.
            LocalPackageRepository = Eldatix.CD.Manager.Pkg.Repository.PackageRepository.FromLocalPath(localPath);
            SourcePackageRepository = Eldatix.CD.Manager.Pkg.Repository.PackageRepository.FromLocalPath(sourcePath);

            _nugetPackageManager = new NuGet.PackageManager(
                PackageRepositoryFactory.Default.CreateRepository(Path.GetFullPath(sourcePath)),
                Path.GetFullPath(localPath));
        }

        public void Install(string id, Version version, string destinationDir, bool extractPackageIdFolder)
        {
            // Every installed version of this id is removed first, using the same destination
            // settings, so only the new version's content is left in destinationDir.
            var allExisting = LocalPackageRepository.GetPackages().Where(x => x.Id == id);
            foreach (var existing in allExisting)
                Uninstall(existing.Id, existing.Version, destinationDir, extractPackageIdFolder);

            var package = InstallPackage(id, version);
            // A null destinationDir installs into the local repository only, with no content
            // copied out.
            if (destinationDir != null)
                CopyPackageContent(package.Id, package.Version.Version, destinationDir, extractPackageIdFolder);
        }

        public void Uninstall(string id, Version version, string destinationDir, bool extractPackageIdFolder)
        {
            try
            {
                PackageInstallerEventSource.Log($"Uninstalling NuGet package {id} {version}");

                // Looks in the NuGet local repository; a null version lets FindPackage choose the
                // version, and a package that is not found is only logged, not treated as an
                // error.
                var package = FindPackage(_nugetPackageManager.LocalRepository, id, version);
                if (package != null)
                {
                    // Content is deleted before the package is uninstalled because, when
                    // extractPackageIdFolder is false, the list of entries to delete is read from
                    // the installed .nupkg.
                    if (destinationDir != null)
                    {
                        PackageInstallerEventSource.Log($"Deleting contents of package {package.Id} {package.Version.Version}");
                        DeletePackageContent(package.Id, package.Version.Version, destinationDir, extractPackageIdFolder);
                        PackageInstallerEventSource.Log($"Contents of package {package.Id} {package.Version.Version} deleted");
                    }
                    UninstallPackage(package.Id, package.Version.Version);
                    PackageInstallerEventSource.Log($"Uninstalled NuGet package {package.Id} {package.Version.Version}");
                }
                else
                {
                    PackageInstallerEventSource.Log($"NuGet package {id} {version} not installed, skiping...");
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with its message and rethrown unchanged.
                PackageInstallerEventSource.LogError(ex.Message);
                throw;
            }
        }
        
        public bool IsInstalled(string packageId, Version packageVersion)
        {
            // Checks the Eldatix local repository, not the NuGet manager's view.
            return LocalPackageRepository.Exists(packageId, packageVersion);
        }

        public void ClearCache()
        {
            // A fresh GUID-named temp folder holds the extracted nuget.exe, and the finally block
            // deletes it along with everything inside.
            string nugetLocalSand = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string nugetExe = Path.Combine(nugetLocalSand,"nuget.exe");

            try
            {
                Directory.CreateDirectory(nugetLocalSand);
                // 1. Extract embeded nuget.exe
                using (
                    var stream =
                        GetType()
                            .Assembly.GetManifestResourceStream(
                                GetType()
                                    .Assembly.GetManifestResourceNames()
                                    .First(i => (i.EndsWith("nuget.exe", StringComparison.InvariantCultureIgnoreCase)))))
                {
                    using (var file = File.OpenWrite(nugetExe))
                    {
                        stream?.CopyTo(file);
                    }
                }

                // 2. Launch nuget locals all -clear
                var info = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    FileName = nugetExe,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Arguments = "locals all -clear"
                };

                // The write handle on the extracted file was closed when its using block ended, so
                // the executable can be launched; the call then blocks until nuget exits.
                var process = Process.Start(info);
                process?.WaitForExit();
            }
            catch (Exception)
            {
            }
            finally
            {
                Directory.Delete(nugetLocalSand, true);
            }
        }
        
        private static string GetIdWithVersion(string id, Version version)
        {
            // For example, id Foo and version 1.2.0 give Foo.1.2.0, the folder name used both in
            // the local repository and under the destination.
            return $"{id}.{version}";
        }

        private NuGet.IPackage InstallPackage(string id, Version version)
        {
            // Looked up in the source repository, so the id and version that NuGet resolves are
            // what gets installed and returned to Install.
            var package = this.FindPackage(_nugetPackageManager.SourceRepository, id, version);
            _nugetPackageManager.InstallPackage(package.Id, package.Version);
            return package;
        }

        private NuGet.IPackage FindPackage(NuGet.IPackageRepository repository, string id, Version version)
        {
            return (version == null) ? repository.FindPackage(id) : repository.FindPackage(id, version.ToSemanticVersion());
        }

        private void UninstallPackage(string id, Version version)
        {
            // The .nupkg path must be resolved before uninstalling, because afterwards the package
            // is no longer found and GetNupkgFilename would return null.
            string pkgFileName = GetNupkgFilename(id, version);
            _nugetPackageManager.UninstallPackage(id, version.ToSemanticVersion(), true);
            ForcePackageRemove(pkgFileName);
        }

        private void CopyPackageContent(string id, Version version, string destinationDir, bool extractPackageIdFolder)
        {
            // Source is the local repository folder plus <id>.<version>/content, for example
            // local/Foo.1.2.0/content.
            string source = Path.Combine(_nugetPackageManager.LocalRepository.Source, GetIdWithVersion(id, version), ContentFolder);
            string destination = GetDestinationPath(id, version, destinationDir, extractPackageIdFolder);
            PackageInstallerEventSource.Log("Copying package {0} to {1}", GetIdWithVersion(id, version), destination);
            try
            {
                // Folders are created first, so every file copy below has an existing parent
                // directory.
                foreach (var dirPath in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
                {
                    // Replace swaps the source prefix for the destination, so
                    // local/Foo.1.2.0/content/bin becomes destination/bin; files copied below
                    // overwrite existing ones.
                    Directory.CreateDirectory(dirPath.Replace(source, destination));
                }
                foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    File.Copy(file, file.Replace(source, destination), true);
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                // A package with no content folder makes GetDirectories throw; this is logged as a
                // warning and the install still succeeds.
                PackageInstallerEventSource.LogWarning(ex.Message);
            }
        }

        private void DeletePackageContent(string id, Version version, string destinationDir, bool extractPackageIdFolder)
        {
            var destination = GetDestinationPath(id, version, destinationDir, extractPackageIdFolder);

            // With extractPackageIdFolder, the content sits in its own <id>.<version> folder,
            // which is deleted whole. Otherwise only the package's top-level entries are removed
            // from the shared destination: content/bin/a.dll and content/readme.txt delete
            // destination/bin and destination/readme.txt and leave other files there.
            if (extractPackageIdFolder)
                DeleteFolderTracked(destination);
            else
            {
                foreach (var content in GetContentDirectories(id, version))
                {
                    string dir = Path.Combine(destination, content);
                    DeleteFolderTracked(dir);
                }
                foreach (var content in GetContentFiles(id, version))
                {
                    string file = Path.Combine(destination, content);
                    DeleteFileTracked(file);
                } 
            }
        }

        private IEnumerable<string> GetContentFiles(string id, Version version)
        {
            // Entry names are copied into an array before this using block ends, so the returned
            // sequence stays usable after the stream is disposed.
            using (var pkgStream = LocalPackageRepository.GetPackageStream(id, version))
            {
                var zipArchive = new ZipArchive(pkgStream);
                return zipArchive.GetFilesInDirectory(ContentFolder);
            }
        }

        private IEnumerable<string> GetContentDirectories(string id, Version version)
        {
            using (var pkgStream = LocalPackageRepository.GetPackageStream(id, version))
            {
                var zipArchive = new ZipArchive(pkgStream);
                return zipArchive.GetDirectoriesInDirectory(ContentFolder);
            }
        }

        private static string GetDestinationPath(string id, Version version, string destinationDir, bool extractPackageIdFolder)
        {
            // For example, destinationDir apps, id Foo, version 1.2.0 and true give
            // apps/Foo.1.2.0; with false the result is apps itself.
            return extractPackageIdFolder ? Path.Combine(destinationDir, GetIdWithVersion(id, version)) : destinationDir;
        }

        /// <summary>
        /// Makes sure a package file left behind after uninstall is removed.
        /// </summary>
        /// <param name="nupkgFilename">Full path of the .nupkg file.</param>
        private static void ForcePackageRemove(string nupkgFilename)
        {
            // ref. Package Manager uninstall works only once for variable calls http://nuget.codeplex.com/workitem/2332
            // sometime it leaves downloaded packages behind on output folder.. 
            // we force remove .nupkg file (and containing folder if it contians no other files)
            if ((nupkgFilename != null) && File.Exists(nupkgFilename))
            {
                PackageInstallerEventSource.Logger.Warning($"Explicitly deleting {nupkgFilename}");
                try
                {
                    // The directory is read before the file is deleted, so it can be checked for
                    // remaining files afterwards.
                    var dir = Path.GetDirectoryName(nupkgFilename);
                    File.Delete(nupkgFilename);
                    if (dir != null)
                    {
                        // if containing directory contains no other files we can remove it also
                        var numOfFiles = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                        // Files in subfolders count too, so the directory is removed only when the
                        // search finds no file at all.
                        if (!numOfFiles.Any())
                        {
                            Directory.Delete(dir, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The failure is logged and rethrown, so the calling Uninstall fails as well.
                    PackageInstallerEventSource.Logger.Error($"Deleting {nupkgFilename} failed: {e.Message}");
                    throw;
                }
            }
        }

        /// <summary>
        ///   Get NuGet package filename.
        /// </summary>
        /// <returns> NuGet package filename. </returns>
        private string GetNupkgFilename(string packageId, Version version)
        {
            Debug.Assert(_nugetPackageManager.LocalRepository != null, "_nugetManager.LocalRepository != null");
            var package = _nugetPackageManager.LocalRepository.FindPackage(packageId, new SemanticVersion(version));
            // The cast requires the manager's local repository to be a
            // NuGet.LocalPackageRepository, whose PathResolver supplies the install folder and
            // file name.
            var pathResolver = ((NuGet.LocalPackageRepository) _nugetPackageManager.LocalRepository).PathResolver;
            // Null when the package is not in the local repository; ForcePackageRemove then does
            // nothing.
            return package == null ? null : System.IO.Path.Combine(pathResolver.GetInstallPath(package), pathResolver.GetPackageFileName(package));
        }

        private static void DeleteFolderTracked(string path)
        {
            PackageInstallerEventSource.Log("Deleting folder {0}", path);
            // A missing folder is only logged as a warning, so deleting content that was never
            // copied does not fail.
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
                PackageInstallerEventSource.Log("Folder {0} deleted", path);
            }
            else
            {
                PackageInstallerEventSource.LogWarning("Folder {0} does not exist", path);
            }
        }

        private static void DeleteFileTracked(string path)
        {
            PackageInstallerEventSource.Log("Deleting file {0}", path);
            // A missing file is only logged as a warning, not thrown.
            if (File.Exists(path))
            {
                File.Delete(path);
                PackageInstallerEventSource.Log("File {0} deleted", path);
            }
            else
            {
                PackageInstallerEventSource.LogWarning("File {0} does not exist", path);
            }
        }
    }
}
