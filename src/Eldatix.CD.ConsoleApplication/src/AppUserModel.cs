/*
 * Writes the shell properties of a console window: its application user model ID, relaunch command
 * and relaunch display name. It can also set the same ID for the whole process and register a
 * display name for an ID in the current user's registry. TryLoadFromCDEnvVar drives the usual
 * path. It reads the values from CDEnvVar, sets the process ID, finds the console window, and
 * stages the three properties through SetStringValue. It then calls Commit. The setters only stage
 * values in the property store, so Commit must follow for them to take effect.
 */
using System;
using Microsoft.Win32;
using Eldatix.CD.Platform;
using Eldatix.CD.Win32;

namespace Eldatix.CD.ConsoleApplication
{
    /// <summary>
    /// See http://msdn.microsoft.com/en-us/library/dd378470(v=VS.85).aspx
    /// </summary>
    public sealed class AppUserModel
    {
        /// <summary>
        /// Obtained once in the constructor for the given window; every setter writes into it and
        /// Commit flushes it.
        /// </summary>
        private readonly IPropertyStore _store;
        private IntPtr _hwnd;

        public AppUserModel(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
            {
                throw new ArgumentOutOfRangeException("hWnd", "Window handle cannot be zero.");
            }

            Guid iid = typeof(IPropertyStore).GUID;
            // The native call needs the interface id passed by reference, so the GUID is copied
            // into a local first.
            _store = NativeMethods.SHGetPropertyStoreForWindow(hWnd, ref iid);
            _hwnd = hWnd;
        }

        public string Id
        {
            set { this.SetStringValue(PropertyKey.AppUserModelId, value); }
        }

        public string RelaunchCommand
        {
            set { this.SetStringValue(PropertyKey.AppUserModelRelaunchCommand, value); }
        }

        public string RelaunchDisplayName
        {
            set { this.SetStringValue(PropertyKey.AppUserModelRelaunchDisplayNameResource, value); }
        }

        private void SetStringValue(PropertyKey key, string value)
        {
            CDConsoleAppEventSource.Log.SettingAppUserModelProperty(_hwnd.ToString(), key.FormatId.ToString(),
                key.PropertyId, value);
            // A null value is still logged but not written, so an unset source value leaves the
            // window's existing property untouched.
            if (value != null)
            {
                using (var pv = new PropVariant(value))
                {
                    _store.SetValue(key, pv);
                }
            }
        }

        public void Commit() => _store.Commit();

        public static void TryLoadFromCDEnvVar()
        {
            // With no ID configured, neither the process nor the window is changed.
            if (CDEnvVar.AppUserModelId == null)
                return;

            try
            {
                // The process-wide ID is set before the window lookup, so it still applies when
                // the process has no console window.
                AppUserModel.ProcessAppUserModelId = CDEnvVar.AppUserModelId;
                IntPtr hWnd = NativeMethods.GetConsoleWindow();
                if (hWnd == IntPtr.Zero)
                {
                    return;
                }

                var aumid = new AppUserModel(hWnd)
                {
                    Id = CDEnvVar.AppUserModelId,
                    RelaunchCommand = CDEnvVar.AppUserModelRelauchCommand,
                    RelaunchDisplayName = CDEnvVar.AppUserModelRelauchDisplayName
                };
                aumid.Commit();
            }
            catch (Exception ex)
            {
                // Any failure, including from the native calls, is logged as a warning event and
                // swallowed, so startup continues.
                CDConsoleAppEventSource.Log.AppUserModelException(ex.ToString());
            }
        }

        public static string ProcessAppUserModelId
        {
            set { NativeMethods.SetCurrentProcessExplicitAppUserModelID(value); }
        }

        public static void RegisterDisplayName(string appUserModelId, string displayName)
        {
            if (string.IsNullOrEmpty(appUserModelId)) throw new ArgumentException("Value cannot be null or empty.", nameof(appUserModelId));
            if (displayName == null) throw new ArgumentNullException(nameof(displayName));
            
            // CreateSubKey opens the per-user key for writing and creates it when absent, and an
            // existing DisplayName value is overwritten.
            var path = string.Format(@"SOFTWARE\Classes\AppUserModelId\{0}", appUserModelId);
            using (var key = Registry.CurrentUser.CreateSubKey(path, true))
            {
                key.SetValue("DisplayName", displayName);
            }
        }
    }
}
