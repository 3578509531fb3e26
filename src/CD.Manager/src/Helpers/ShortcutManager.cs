using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldatix.CD.Manager.Common.Helpers;
using Eldatix.CD.Manager.Configuration;
using Eldatix.CD.Manager.Installation;
using Eldatix.CD.Manager.Logging;
using Eldatix.CD.SystemTools;

namespace Eldatix.CD.Manager.Helpers
{
    /// <summary>
    /// Keeps the brand's client, admin client and server shortcuts in line with what the plan
    /// deploys. A destination folder that the system does not have is left out.
    /// </summary>
    internal class ShortcutManager
    {
        private const string LinkExtension = ".lnk";

        private readonly GlobalConfiguration _globalConfiguration;
        private readonly IInstaller _installer;
        private List<Shortcut> _backup = new List<Shortcut>();
        private string _backupDirectory;

        public ShortcutManager(GlobalConfiguration globalConfiguration, IInstaller installer)
        {
            _globalConfiguration = globalConfiguration;
            _installer = installer;
        }

        public bool AnyShortcutWillBeChanged()
        {
            var required = GetRequiredShortcuts().ToList();
            var existing = GetExistingShortcuts().ToList();
            return required.Count != existing.Count || required.Except(existing).Any();
        }

        /// <summary>
        /// Keeps a copy of the shortcuts present before the installation changes anything, so a
        /// rollback can put them back.
        /// </summary>
        public void Backup()
        {
            Cleanup();
            _backup = GetExistingShortcuts().ToList();
            _backupDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            foreach (var shortcut in _backup)
            {
                var target = GetBackupPath(shortcut);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(Path.Combine(shortcut.Directory, shortcut.Filename), target, true);
            }
        }

        /// <summary>
        /// Puts back the shortcuts as they were at Backup.
        /// </summary>
        public void Restore()
        {
            if (_backupDirectory == null)
                return;

            foreach (var shortcut in GetExistingShortcuts().ToList())
            {
                File.Delete(Path.Combine(shortcut.Directory, shortcut.Filename));
            }

            foreach (var shortcut in _backup)
            {
                Directory.CreateDirectory(shortcut.Directory);
                File.Copy(GetBackupPath(shortcut), Path.Combine(shortcut.Directory, shortcut.Filename), true);
            }
        }

        /// <summary>
        /// Drops the copy taken by Backup.
        /// </summary>
        public void Cleanup()
        {
            if (_backupDirectory != null && Directory.Exists(_backupDirectory))
                Directory.Delete(_backupDirectory, true);

            _backupDirectory = null;
            _backup = new List<Shortcut>();
        }

        private string GetBackupPath(Shortcut shortcut)
        {
            return Path.Combine(_backupDirectory, shortcut.Destination.ToString(), shortcut.Filename);
        }

        public void Update()
        {
            var required = GetRequiredShortcuts().ToList();
            var existing = _backup.Union(GetExistingShortcuts()).ToList();

            foreach (var shortcut in existing.Except(required))
            {
                var path = Path.Combine(shortcut.Directory, shortcut.Filename);
                if (File.Exists(path))
                    File.Delete(path);
            }

            var iconFilename = GlobalConfiguration.Brand.ShortcutIcon;
            foreach (var shortcut in required.Except(GetExistingShortcuts()))
            {
                var builder = new ShortcutBuilder().CreateLinkFor(shortcut.TargetExe)
                    .WithLinkName(shortcut.Filename)
                    .WithLinkFolder(shortcut.Directory)
                    .WithWorkingDirectory(Path.GetDirectoryName(shortcut.TargetExe));
                if (!string.IsNullOrEmpty(iconFilename))
                    builder = builder.WithIconFilename(Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.ManagerBin), iconFilename));
                builder.Build();
            }
        }

        private IEnumerable<Shortcut> GetRequiredShortcuts()
        {
            var planner = _installer.InstallationPlanner;
            var brand = GlobalConfiguration.Brand;
            var appSettings = GlobalConfiguration.AppSettings;
            var clientExe = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Client), appSettings.ClientApplicationFilename);
            var adminClientExe = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Client), appSettings.AdminClientApplicationFilename);
            var serverExe = Path.Combine(PlatformFoldersHelper.GetDataFolder(PlatformFolders.Hosts), appSettings.ServerApplicationFilename);

            if (planner.WillBeClientHostDeployed)
            {
                foreach (var shortcut in CreateShortcuts(clientExe, brand.ShortcutClient, ShortcutDestination.CommonDesktop, ShortcutDestination.CommonPrograms))
                    yield return shortcut;
            }

            if (planner.WillBeAdminClientDeployed)
            {
                foreach (var shortcut in CreateShortcuts(adminClientExe, brand.ShortcutAdminClient, ShortcutDestination.CommonDesktop, ShortcutDestination.CommonPrograms))
                    yield return shortcut;
            }

            if (planner.WillBeServerHostDeployed)
            {
                foreach (var shortcut in CreateShortcuts(serverExe, brand.ShortcutServer, ShortcutDestination.CommonPrograms))
                    yield return shortcut;
            }

            // A tray host starts with Windows only when automatic start is chosen.
            if (planner.WillBeServerHostDeployedAsTrayApplication && _globalConfiguration.InstallerSettings.AutomaticStart == true)
            {
                foreach (var shortcut in CreateShortcuts(serverExe, brand.ShortcutServer, ShortcutDestination.CommonStartup))
                    yield return shortcut;
            }
        }

        private IEnumerable<Shortcut> GetExistingShortcuts()
        {
            var brand = GlobalConfiguration.Brand;
            var names = new[] { brand.ShortcutClient, brand.ShortcutAdminClient, brand.ShortcutServer };
            foreach (ShortcutDestination destination in Enum.GetValues(typeof(ShortcutDestination)))
            {
                var directory = GetDirectory(destination);
                if (directory == null)
                    continue;

                foreach (var name in names)
                {
                    var filename = name + LinkExtension;
                    var path = Path.Combine(directory, filename);
                    if (!File.Exists(path))
                        continue;

                    string target;
                    try
                    {
                        target = ShortcutBuilder.GetLinkInfo(path).TargetPath;
                    }
                    catch (Exception e)
                    {
                        ManagerEventSource.Log.ShortcutReadFailed(path, e.Message);
                        target = null;
                    }

                    yield return new Shortcut(target, destination, filename, directory);
                }
            }
        }

        private IEnumerable<Shortcut> CreateShortcuts(string targetExe, string name, params ShortcutDestination[] destinations)
        {
            foreach (var destination in destinations)
            {
                var directory = GetDirectory(destination);
                if (directory != null)
                    yield return new Shortcut(targetExe, destination, name + LinkExtension, directory);
            }
        }

        private static string GetDirectory(ShortcutDestination destination)
        {
            string directory;
            switch (destination)
            {
                case ShortcutDestination.CommonDesktop:
                    directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                    break;
                case ShortcutDestination.CommonStartup:
                    directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
                    break;
                default:
                    directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
                    if (!string.IsNullOrEmpty(directory))
                        directory = Path.Combine(directory, GlobalConfiguration.Brand.ShortcutFolder ?? string.Empty);
                    break;
            }

            return string.IsNullOrEmpty(directory) ? null : directory;
        }
    }
}
