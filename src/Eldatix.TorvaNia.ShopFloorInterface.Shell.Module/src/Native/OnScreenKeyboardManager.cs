/*
 * Starts, minimizes and closes the Windows on-screen keyboard (osk.exe), launching it through
 * cmd.exe and tracking it by process name. EnsureApp starts it when no osk process exists and
 * otherwise minimizes the existing window. Launching runs on an MTA thread when the caller is STA.
 * On 64-bit Windows, file system redirection is turned off around the launch so the System32 path
 * resolves to the native executable. StartApp then polls up to 50 times at 100 ms for the process
 * to appear.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Native
{
    public class OnScreenKeyboardManager
    {
        /// <summary>
        /// Both paths are built from the windir variable and point into System32, which a 32-bit
        /// process sees redirected unless redirection is disabled.
        /// </summary>
        private static readonly string CmdPath = Environment.GetEnvironmentVariable("windir") + "\\System32\\cmd.exe";

        private static readonly string OnScreenKeyobardPath =
            Environment.GetEnvironmentVariable("windir") + "\\System32\\osk.exe";

        private void StartApp()
        {
            IntPtr pVoid;

            pVoid = new IntPtr();

            var processDisabled = false;

            if (Environment.Is64BitOperatingSystem)
            {
                // Disabling redirection applies to the calling thread, so the disable, the launch
                // and the revert all run on the same thread here.
                processDisabled = Win32.Wow64DisableWow64FsRedirection(ref pVoid);
            }

            Process.Start(new ProcessStartInfo
            {
                FileName = CmdPath,
                Arguments = $"/C {OnScreenKeyobardPath}",
                CreateNoWindow = true,
                UseShellExecute = false
            });

            // Reverts only if the disable succeeded, passing back the value the disable call
            // stored in pVoid.
            if (processDisabled && Environment.Is64BitOperatingSystem)
            {
                Win32.Wow64RevertWow64FsRedirection(pVoid);
            }

            // Stops as soon as osk is found. If it never appears, the loop ends after about five
            // seconds (50 × 100 ms) without an error.
            for (var i = 0; i < 50; i++)
            {
                if (IsAppStarted())
                {
                    break;
                }

                Thread.Sleep(100);
            }

        }

        public bool IsAppStarted()
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(OnScreenKeyobardPath)).Length != 0;
        }

        public void EnsureApp()
        {
            if (!IsAppStarted())
            {
                // An STA caller hands the launch to a new MTA thread and blocks on Join until
                // StartApp, including its polling, has finished.
                if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                {
                    var thread = new Thread(StartApp);
                    thread.SetApartmentState(ApartmentState.MTA);
                    thread.Start();
                    thread.Join();
                }
                else
                {
                    StartApp();
                }
            }
            else
            {
                HideApp();
            }
        }

        public void HideApp()
        {
            var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(OnScreenKeyobardPath));
            if (processes?.Length > 0)
            {
                // Only the first osk process's main window is minimized, via WM_SYSCOMMAND with
                // SC_MINIMIZE.
                Win32.SendMessage(processes[0].MainWindowHandle, Win32.WM_SYSCOMMAND, (IntPtr)Win32.SC_MINIMIZE, IntPtr.Zero);
            }
        }

        public void ExitApp()
        {
            var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(OnScreenKeyobardPath));
            foreach (var process in processes)
            {
                try
                {
                    // Asks each osk process to close, waits up to one second, then kills it.
                    // Failures are logged per process so the remaining processes are still
                    // handled.
                    process.CloseMainWindow();

                    if (!process.WaitForExit(1000))
                        process.Kill();
                }
                catch (Exception ex)
                {
                    ShellEventSource.Log.Failure(ex);
                }
            }
        }
    }
}
