using System.IO;
using Eldatix.CD.SystemTools;

namespace CD.Installer.CustomActions.Helpers
{
    /// <summary>
    /// The Manager's shortcut in one folder (for example the brand's start menu folder).
    /// </summary>
    internal class ShortcutManager
    {
        private const string ManagerExecutable = "CD.Manager.Gui.exe";

        private readonly string _shortcutFolder;
        private readonly string _managerDirPath;
        private readonly string _shortcutName;
        private readonly string _shortcutIcon;

        public ShortcutManager(string shortcutFolder, string managerDirPath, string shortcutName, string shortcutIcon = null)
        {
            _shortcutFolder = shortcutFolder;
            _managerDirPath = managerDirPath;
            _shortcutName = shortcutName;
            _shortcutIcon = shortcutIcon;
        }

        /// <summary>
        /// Replaces the shortcut with one to the Manager in the Manager directory.
        /// </summary>
        public void Update()
        {
            RemoveAll();
            Directory.CreateDirectory(_shortcutFolder);
            new ShortcutBuilder()
                .CreateLinkFor(Path.Combine(_managerDirPath, ManagerExecutable))
                .WithLinkName(_shortcutName)
                .WithLinkFolder(_shortcutFolder)
                .WithIconFilename(_shortcutIcon)
                .WithWorkingDirectory(_managerDirPath)
                .Build();
        }

        /// <summary>
        /// Deletes the shortcut from the folder.
        /// </summary>
        public void RemoveAll()
        {
            if (!Directory.Exists(_shortcutFolder))
            {
                return;
            }

            var linkPath = Path.Combine(_shortcutFolder, _shortcutName.EndsWith(".lnk") ? _shortcutName : _shortcutName + ".lnk");
            if (File.Exists(linkPath))
            {
                File.Delete(linkPath);
            }
        }
    }
}
