/*
 * Switches a Windows machine in and out of kiosk mode. It hides or shows the taskbar, start
 * button, desktop icons and wallpaper, keeps the display awake, and hides or ends Task Manager,
 * while starting keyboard capture on entry and stopping it on exit. The wallpaper path is carried
 * between the two calls in a temp file, so ShowDesktopBackground restores only what an earlier
 * HideDesktopBackground saved. It also restarts the computer when a temp marker file asks for it
 * and force-kills host application processes. For the on-screen keyboard it tries the TabTip
 * manager first and falls back to osk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Web.WebView2.Wpf;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Keyboard;
using Eldatix.TorvaNia.ShopFloorInterface.Shell.Logging;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Native
{
    /// <summary>
    /// Every member is static, so the keyboard capture and both keyboard managers are single
    /// instances shared across the process.
    /// </summary>
    static class EnvironmentHelper
    {
        #region Constants

        private const int SW_HIDE = 0;
        private const int SW_SHOW = 1;

        private const uint GW_CHILD = 5;
        private const uint WM_COMMAND = 0x0111;
        private const int ToggleDesktopIcons = 0x7402;
        private const int StartButtonClassAtom = 0xC017;

        /// <summary>
        /// Wildcard image-name pattern passed to taskkill /IM in RestartHost, so every process
        /// whose image name starts with this prefix is ended.
        /// </summary>
        private const string HostAppFilter = "Eldatix.CD.Module.HostApp*";

        private const string ShellRestartApplicationName = "Eldatix.TorvaNia.ShopFloorInterface.Shell.Restart.exe";

        private const string OnScreenKeyboardExe = "osk.exe";
        #endregion

        #region Prevent Computer On

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

        [FlagsAttribute]
        private enum ExecutionState : uint
        {
            EsAwaymodeRequired = 0x00000040,
            EsContinuous = 0x80000000,
            EsDisplayRequired = 0x00000002,
            EsSystemRequired = 0x00000001
        }

        /// <summary>
        /// Takes the window handle as an int; only HideTaskManager uses this import, while the
        /// other steps go through the Win32 wrapper.
        /// </summary>
        [DllImport("User32")]
        static extern int ShowWindow(int hwnd, int nCmdShow);

        #endregion

        #region Kiosk GUI Events

        /// <summary>
        /// Shared capture instance. EnableKioskMode starts its disable mode, DisableKioskMode stops
        /// it, and EnsureOnScreenKeyboard toggles its DisableWin flag around a keyboard launch.
        /// </summary>
        internal static IKeyboardCapture KeysCapture = new KeyboardCapture();

        /// <summary>
        /// Keyboard capture is started before the visual steps. Only the two Task Manager steps
        /// catch their own exceptions, so an exception thrown by any other step propagates and the
        /// steps after it do not run.
        /// </summary>
        public static void EnableKioskMode()
        {
            KeysCapture.StartDisableMode();

            HideTaskManager();
            HideToolbars();
            HideStart();
            PreventSleeping();
            HideDesktopIcons();
            HideDesktopBackground();
        }
        /// <summary>
        /// Undoes EnableKioskMode roughly in reverse order. It ends Task Manager outright instead
        /// of showing it again and releases keyboard capture last.
        /// </summary>
        public static void DisableKioskMode()
        {
            ShowDesktopBackground();
            ShowDesktopIcons();
            ShowToolbars();
            ShowStart();
            ReenableSleeping();
            StopTaskManager();

            KeysCapture.StopDisableMode();
        }

        public static void HideTaskManager()
        {
            try
            {
                // Matches the lower-cased process name and acts on the first match only; any other
                // Task Manager processes are left alone.
                Process proc = Process.
                    GetProcesses().
                    Where(p => p.ProcessName.ToLower() == "taskmgr").FirstOrDefault();
                if (proc != null)
                {
                    // MainWindowHandle is zero when the process has no main window, in which case
                    // there is no window to hide.
                    ShowWindow(proc.MainWindowHandle.ToInt32(), SW_HIDE);
                }
            }
            catch (Exception ex)
            {
                ShellEventSource.Log.Failure(ex);
            }
        }

        public static void StopTaskManager()
        {
            try
            {
                Process proc = Process.
                    GetProcesses().
                    Where(p => p.ProcessName.ToLower() == "taskmgr").FirstOrDefault();
                if (proc != null)
                {
                    // Kill can throw, for example when the process has already exited or access is
                    // denied; the catch below logs that instead of letting it escape.
                    proc.Kill();
                }
            }
            catch (Exception ex)
            {
                ShellEventSource.Log.Failure(ex);
            }
        }

        public static void HideToolbars()
        {
            // Looks up the taskbar by its Shell_TrayWnd class name.
            Win32.ShowWindow(Win32.FindWindow("Shell_TrayWnd", ""), SW_HIDE);
        }
        public static void ShowToolbars()
        {
            Win32.ShowWindow(Win32.FindWindow("Shell_TrayWnd", ""), SW_SHOW);
        }

        public static void HideStart()
        {
            // Passes the class atom in place of a class-name string. With zero parent and
            // child-after handles, the search runs over top-level windows.
            Win32.ShowWindow(Win32.FindWindowEx(IntPtr.Zero, IntPtr.Zero, (IntPtr)StartButtonClassAtom, null), SW_HIDE);
        }

        public static void ShowStart()
        {
            Win32.ShowWindow(Win32.FindWindowEx(IntPtr.Zero, IntPtr.Zero, (IntPtr)StartButtonClassAtom, null), SW_SHOW);
        }

        public static void PreventSleeping()
        {
            // EsContinuous keeps the state in force after the call returns, and EsDisplayRequired
            // keeps the display from turning off while it is set.
            SetThreadExecutionState(ExecutionState.EsContinuous | ExecutionState.EsDisplayRequired);
        }
        public static void ReenableSleeping()
        {
            // Calling with EsContinuous alone clears the display requirement that PreventSleeping
            // set.
            SetThreadExecutionState(ExecutionState.EsContinuous);
        }

        public static void HideDesktopIcons()
        {
            var shellDefaultViewHandle = GetShellDefaultViewHandle();
            var shellTrayWindowHandle = Win32.GetWindow(shellDefaultViewHandle, GW_CHILD);
            // The command toggles the icons, so it is sent only when the view's first child is
            // visible. Sending it unconditionally would turn already hidden icons back on.
            if (IsVisible(shellTrayWindowHandle))
            {
                Win32.SendMessage(shellDefaultViewHandle, WM_COMMAND, new IntPtr(ToggleDesktopIcons), IntPtr.Zero);
            }
        }

        public static void ShowDesktopIcons()
        {
            var shellDefaultViewHandle = GetShellDefaultViewHandle();
            var shellTrayWindowHandle = Win32.GetWindow(shellDefaultViewHandle, GW_CHILD);
            // Mirror of HideDesktopIcons: it toggles only when the child is hidden, so calling it
            // twice still leaves the icons shown.
            if (!IsVisible(shellTrayWindowHandle))
            {
                Win32.SendMessage(shellDefaultViewHandle, WM_COMMAND, new IntPtr(ToggleDesktopIcons), IntPtr.Zero);
            }
        }

        private static bool IsVisible(IntPtr hWnd)
        {
            Win32.WINDOWINFO info = new Win32.WINDOWINFO(null);
            Win32.GetWindowInfo(hWnd, ref info);
            // Tests the WS_VISIBLE bit alone; other style bits are ignored.
            return (info.dwStyle & Win32.WS_VISIBLE) == Win32.WS_VISIBLE;
        }

        /// <summary>
        /// Finds the SHELLDLL_DefView window in two ways: first as the child of the Progman window,
        /// otherwise by scanning top-level windows for a WorkerW whose first child has that class.
        /// It returns zero if neither search succeeds.
        /// </summary>
        private static IntPtr GetShellDefaultViewHandle()
        {
            var hWnd = Win32.FindWindow("Progman", "Program Manager");
            hWnd = Win32.GetWindow(hWnd, GW_CHILD);

            if (hWnd == IntPtr.Zero)
            {
                Win32.EnumWindows((handle, param) =>
                {
                    // A buffer of 10 holds the seven-character "WorkerW" plus its terminator.
                    // Longer class names come back cut to nine characters and so never compare
                    // equal.
                    var builder = new StringBuilder(10);

                    if (Win32.GetClassName(handle, builder, 10) > 0)
                    {
                        if (builder.ToString() == "WorkerW")
                        {
                            var child = Win32.GetWindow(handle, GW_CHILD);

                            if (child != IntPtr.Zero)
                            {
                                builder = new StringBuilder(20);
                                if (Win32.GetClassName(child, builder, 20) > 0)
                                {
                                    if (builder.ToString() == "SHELLDLL_DefView")
                                    {
                                        hWnd = child;
                                        // Returning false stops EnumWindows at the first match;
                                        // the lambda hands the result back through the captured
                                        // hWnd.
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                    // Returning true continues the enumeration. If no window matches, hWnd stays
                    // zero from the failed Progman lookup.
                    return true;
                }, IntPtr.Zero);
            }
            return hWnd;
        }

        public static void HideDesktopBackground()
        {
            // A buffer of 260 NUL characters receives the wallpaper path; everything from the
            // first NUL onward is cut off on the next line.
            string currentBackground = new string('\0', 260);

            Win32.SystemParametersInfo(Win32.SPI_GETDESKWALLPAPER, 260, currentBackground, 0);
            currentBackground = currentBackground.Substring(0, currentBackground.IndexOf('\0'));

            // Only a non-empty wallpaper is cleared and saved. When no wallpaper is set, no temp
            // file is written and ShowDesktopBackground later does nothing.
            if (!String.IsNullOrEmpty(currentBackground))
            {
                Win32.SystemParametersInfo(Win32.SPI_SETDESKWALLPAPER, 0, string.Empty, 0);
                // An empty string removes the wallpaper. The old path is written to a temp file,
                // so it survives until a later ShowDesktopBackground reads it, even in another run
                // of the process.
                File.WriteAllText(Path.Combine(Path.GetTempPath(), "TorvaNiaStartDeskWallpaper.txt"), currentBackground);
            }
        }

        public static void ShowDesktopBackground()
        {
            var wallpapperFile = Path.Combine(Path.GetTempPath(), "TorvaNiaStartDeskWallpaper.txt");
            // Returns when nothing was saved, e.g. when no wallpaper was set at the time kiosk
            // mode was entered.
            if (!File.Exists(wallpapperFile))
            {
                return;
            }
            var currentBackground = File.ReadAllText(wallpapperFile);
            if (!String.IsNullOrEmpty(currentBackground))
            {
                Win32.SystemParametersInfo(Win32.SPI_SETDESKWALLPAPER, 0, currentBackground, 0);
            }

            // The file is deleted even when its content was empty, so a second call finds nothing
            // to restore.
            File.Delete(wallpapperFile);
        }

        public static void RestartIfRequired()
        {
            var updateFile = Path.Combine(Path.GetTempPath(), "TorvaNiaStartCheck.txt");
            if (!File.Exists(updateFile))
            {
                return;
            }
            // Each line is upper-cased before the search, so "restart-required=true" anywhere in a
            // line also matches.
            if (File.ReadAllLines(updateFile).Any(x => x.ToUpper().Contains("RESTART-REQUIRED=TRUE")))
            {
                // The marker is removed before the restart so the next start does not restart
                // again.
                File.Delete(updateFile);
                RestartComputer();
            }
        }

        public static bool RestartComputer()
        {
            ProcessStartInfo Info = new ProcessStartInfo();
            Info.FileName = "shutdown";
            // /r restarts after a one-second delay (/t 1). The returned bool only reports whether
            // the shutdown process started.
            Info.Arguments = "/r /t 1";
            Info.WindowStyle = ProcessWindowStyle.Hidden;
            Info.CreateNoWindow = true;
            Info.UseShellExecute = false;

            Process Proc = new Process();
            Proc.StartInfo = Info;
            return Proc.Start();
        }

        public static bool RestartHost()
        {
            // taskkill /F forcibly ends every image matching the wildcard. The result reports only
            // whether taskkill itself started, not whether any process was ended.
            var processStartInfo = new ProcessStartInfo("taskkill")
            {
                Arguments = $"/F /IM {EnvironmentHelper.HostAppFilter}",
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                UseShellExecute = false
            };

            var process = new Process { StartInfo = processStartInfo };
            if (process.Start())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shared instances used by EnsureOnScreenKeyboard, HideOnScreenKeyboard and
        /// ExitOnScreenKeyboard.
        /// </summary>
        public static readonly OnScreenKeyboardManager OnScreenKeyboardManager = new OnScreenKeyboardManager();
        public static readonly TabTipKeyboardManager TabTipManager = new TabTipKeyboardManager();

        internal static void EnsureOnScreenKeyboard()
        {
            // DisableWin is cleared while a keyboard is launched and set again in finally, so it
            // is back to true even when both launch attempts throw.
            KeysCapture.DisableWin = false;

            try
            {
                TabTipManager.EnsureApp();
            }
            catch (Exception ex)
            {
                // A TabTip failure is logged and osk is tried as the fallback; a failure there is
                // only logged.
                ShellEventSource.Log.Failure(ex);

                try
                {
                    OnScreenKeyboardManager.EnsureApp();
                }
                catch (Exception exx)
                {
                    ShellEventSource.Log.Failure(exx);
                }
            }
            finally
            {
                KeysCapture.DisableWin = true;
            }
        }

        internal static void HideOnScreenKeyboard()
        {
            // Both managers are told to exit because EnsureOnScreenKeyboard may have started
            // either keyboard.
            TabTipManager.ExitApp();
            OnScreenKeyboardManager.ExitApp();
        }

        internal static void ExitOnScreenKeyboard()
        {
            TabTipManager.ExitApp();
            OnScreenKeyboardManager.ExitApp();
        }

        #endregion
    }
}
