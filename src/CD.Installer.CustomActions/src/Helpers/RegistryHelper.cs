using Microsoft.Win32;

namespace CD.Installer.CustomActions.Helpers
{
    /// <summary>
    /// Keys under HKEY_LOCAL_MACHINE in the given registry view.
    /// </summary>
    internal static class RegistryHelper
    {
        public static void CreateSubKey(RegistryView view, string subKeyPath)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (baseKey.CreateSubKey(subKeyPath))
            {
            }
        }

        /// <summary>
        /// Read-only; null when the key does not exist. The caller closes the key.
        /// </summary>
        public static RegistryKey OpenSubKey(RegistryView view, string subKeyPath)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                return baseKey.OpenSubKey(subKeyPath, false);
            }
        }

        /// <summary>
        /// Creates the key when missing. Values other than numbers are stored as their text.
        /// </summary>
        public static void SetSubKeyValue(RegistryView view, string subKeyPath, string name, object value, RegistryValueKind valueKind = RegistryValueKind.String)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (var key = baseKey.CreateSubKey(subKeyPath))
            {
                key.SetValue(name, valueKind == RegistryValueKind.DWord ? (object)System.Convert.ToInt32(value) : value?.ToString(), valueKind);
            }
        }

        /// <summary>
        /// Removes the key with its subkeys; a missing key is not an error.
        /// </summary>
        public static void RemoveSubKey(RegistryView view, string subKeyPath)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                baseKey.DeleteSubKeyTree(subKeyPath, false);
            }
        }
    }
}
