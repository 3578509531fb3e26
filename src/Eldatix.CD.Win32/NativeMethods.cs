using System;
using System.Runtime.InteropServices;

namespace Eldatix.CD.Win32
{
    /// <summary>
    /// Windows API calls. Where there is no Windows (Mono on Unix) there is no console window:
    /// GetConsoleWindow answers IntPtr.Zero and the window calls do nothing.
    /// </summary>
    public static class NativeMethods
    {
        public const int WM_SETICON = 0x0080;
        public const int ICON_SMALL = 0;
        public const int ICON_BIG = 1;

        internal static bool IsUnix => System.Environment.OSVersion.Platform == PlatformID.Unix
                                       || System.Environment.OSVersion.Platform == PlatformID.MacOSX;

        public static IntPtr GetConsoleWindow() => IsUnix ? IntPtr.Zero : Win32.GetConsoleWindow();

        public static bool IsWindowVisible(IntPtr hWnd) => !IsUnix && Win32.IsWindowVisible(hWnd);

        public static bool ShowWindow(IntPtr hWnd, ShowWindowCommand command) => !IsUnix && Win32.ShowWindow(hWnd, command);

        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam) =>
            IsUnix ? IntPtr.Zero : Win32.SendMessage(hWnd, msg, wParam, lParam);

        public static IPropertyStore SHGetPropertyStoreForWindow(IntPtr hWnd, ref Guid iid)
        {
            if (IsUnix) throw new PlatformNotSupportedException("Window property stores exist only on Windows.");
            return Win32.SHGetPropertyStoreForWindow(hWnd, ref iid);
        }

        public static void SetCurrentProcessExplicitAppUserModelID(string appId)
        {
            if (!IsUnix)
            {
                Win32.SetCurrentProcessExplicitAppUserModelID(appId);
            }
        }

        private static class Win32
        {
            [DllImport("kernel32.dll")]
            public static extern IntPtr GetConsoleWindow();

            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool IsWindowVisible(IntPtr hWnd);

            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommand nCmdShow);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

            [DllImport("shell32.dll", PreserveSig = false)]
            [return: MarshalAs(UnmanagedType.Interface)]
            public static extern IPropertyStore SHGetPropertyStoreForWindow(IntPtr hwnd, ref Guid iid);

            [DllImport("shell32.dll", PreserveSig = false)]
            public static extern void SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string appId);
        }
    }
}
