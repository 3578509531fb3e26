using System.IO;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Localization;
using Eldatix.CD.Manager.Logging;

namespace Eldatix.CD.Manager.Installation.Steps
{
    /// <summary>
    /// Strips each installed module folder down to its .nupkg, moves that file up into the modules
    /// folder and removes the subfolder.
    /// </summary>
    internal class CleanupStep : InstallerStep
    {
        public CleanupStep(IInstallerContext context) : base(context)
        {
        }

        internal override int GetProcessStepsCount()
        {
            return 1;
        }

        protected override void ExecuteInternal()
        {
            OnProgress(LocalizedStrings.CleaningUp);

            RemoveInstalledPackagesContent();
            DeleteObsoleteFiles();
        }

        private void RemoveInstalledPackagesContent()
        {
            var modulesDirectory = PlatformFoldersHelper.GetDataFolder(PlatformFolders.ModulesFolder);

            if (!Directory.Exists(modulesDirectory))
            {
                ManagerEventSource.Log.FolderMarkedForDeletingNotFound(modulesDirectory);

                return;
            }

            var subdirs = Directory.EnumerateDirectories(modulesDirectory);

            // For example, Modules\A.1.0\A.1.0.nupkg ends up as Modules\A.1.0.nupkg, and
            // Modules\A.1.0 is removed.
            foreach (var moduleFolder in subdirs)
            {
                const string ext = ".nupkg";

                // Remove content, leaving only nupkg file inside
                DeleteInstalledPackageContent(moduleFolder, ext);

                // The move and the final delete run only if the folder still exists after the
                // filtered delete.
                if (Directory.Exists(moduleFolder))
                {
                    // Move nupkg file from subfolder to parent location
                    MoveNugetFileToParentFolder(moduleFolder, ext);

                    // Remove now empty subfolder
                    DirectoryHelper.DeleteDirectory(moduleFolder);
                }
            }
        }

        private static void MoveNugetFileToParentFolder(string moduleFolder, string ext)
        {
            var files = Directory.GetFiles(moduleFolder, "*" + ext);
            var parentDir = Path.GetDirectoryName(moduleFolder);

            foreach (var file in files)
            {
                // File.Move does not overwrite, so an existing file of the same name in the
                // modules folder makes this throw.
                File.Move(file, Path.Combine(parentDir, Path.GetFileName(file)));
            }
        }

        private void DeleteObsoleteFiles()
        {
            // The feature was removed but we should cleanup obsolete file for sake of future reusing of installation directory
            const string packagesStateFileName = "Packages.state";

            // Packages.state is looked for only at the root of the modules folder.
            var packagesStateFile = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.ModulesFolder), packagesStateFileName);

            if (File.Exists(packagesStateFile))
            {
                ManagerEventSource.Log.DeleteFile(GetType().Name, packagesStateFile);
                DirectoryHelper.DeleteFile(packagesStateFile);
            }
        }

        /// <summary>
        /// Remove content of package installation folder (all files and folders) except package archive (*.nupkg) to mark installation step as incomplete in case of process is interrupted
        /// </summary>
        /// <param name="moduleFolder">Package installation subfolder</param>
        /// <param name="ignoredExtension">File with this extension should be kept since it is used as indicator for installation process</param>
        private void DeleteInstalledPackageContent(string moduleFolder, string ignoredExtension)
        {
            ManagerEventSource.Log.RemoveInstalledPackageContent(moduleFolder);

            // The extension match ignores case, so ".NUPKG" files are kept as well.
            DirectoryHelper.DeleteDirectory(moduleFolder, file => !string.Equals(Path.GetExtension(file), ignoredExtension, System.StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
