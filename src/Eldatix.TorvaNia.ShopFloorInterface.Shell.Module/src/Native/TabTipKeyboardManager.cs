/*
 * Launches the touch keyboard executable. It prefers the full path under the 64-bit Program Files
 * Common Files folder and falls back to the bare file name when that file is missing.
 */
using System.Diagnostics;
using System.IO;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Native
{
    public class TabTipKeyboardManager
    {
        private static readonly string TabTipCommonFilesPath = Path.Combine(@"Common Files\microsoft shared\ink",
            "tabtip.exe");

        /// <summary>
        /// ProgramW6432 gives the 64-bit Program Files folder even to a 32-bit process; when it is
        /// unset, the process's own ProgramFiles folder is used.
        /// </summary>
        private static readonly string TabTipFullPath = Path.Combine(
            System.Environment.GetEnvironmentVariable("ProgramW6432") ??
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles), TabTipCommonFilesPath);

        private const string TabTipFileName = "tabtip.exe";

        private void StartApp()
        {
            var keyboardApp = File.Exists(TabTipFullPath) ? TabTipFullPath : TabTipFileName;

            ShellEventSource.Log.StartingTabTipKeyboard(keyboardApp);

            // Starts a new process on every call without checking for a running one, so EnsureApp
            // launches regardless of the current state.
            Process.Start(new ProcessStartInfo
            {
                FileName = keyboardApp
            });
        }

        public void EnsureApp()
        {
            StartApp();
        }

        public void HideApp()
        {
            ExitApp();
        }

        public void ExitApp()
        {

        }
    }
}
