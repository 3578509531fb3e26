using Microsoft.Win32;

namespace Eldatix.TorvaNia.Infrastructure.WinApi
{
    public static class RegistryHelper
    {
        /// <summary>
        /// The value's text, or null when the key or the value does not exist.
        /// </summary>
        public static string GetKeyValue(RegistryKey root, string keyPath, string valueName)
        {
            using (var key = root.OpenSubKey(keyPath, false))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }
    }
}
