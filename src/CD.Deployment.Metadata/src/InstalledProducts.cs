using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Eldatix.CD.Deployment.Metadata
{
    /// <summary>
    /// Only the 32-bit registry view of the uninstall entries is searched.
    /// </summary>
    internal class InstalledProducts
    {
        private const string InstallerDisplayVersionRegValueName = "DisplayVersion";
        private const string InstallerUpgradeCodeRegValueName = "BundleUpgradeCode";
        private const string InstalledProductsRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Check if a product is installed.
        /// </summary>
        /// <param name="productUpgradeCode">See the registry value: HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{GUID}\BundleUpgradeCode</param>
        /// <returns>Product version or null</returns>
        public static string GetProductVersion(string productUpgradeCode)
        {
            using (var regKey = GetInstalledProductsRegistryKey())
            {
                foreach (var productRegSubKey in regKey.GetSubKeyNames())
                {
                    using (var productKey = regKey.OpenSubKey(productRegSubKey))
                    {
                        // Only a multi-string value comes back as string[]. A plain string value
                        // is IEnumerable<char>, so the cast yields null and that entry is skipped.
                        var bundleUpgradeCode = productKey?.GetValue(InstallerUpgradeCodeRegValueName) as IEnumerable<string>;

                        if (bundleUpgradeCode == null)
                            continue;

                        // The registered codes carry braces, so the match ignores them and case;
                        // the first matching entry in enumeration order wins. Returns null when
                        // DisplayVersion is absent or not a string.
                        if (bundleUpgradeCode.Any(c => c.Trim('{', '}').Equals(productUpgradeCode, StringComparison.OrdinalIgnoreCase)))
                            return productKey.GetValue(InstallerDisplayVersionRegValueName) as string;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the key is absent. The caller owns the returned key.
        /// </summary>
        private static RegistryKey GetInstalledProductsRegistryKey()
        {
            using (var regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                RegistryView.Registry32))
            {
                var targetKey = regKey.OpenSubKey(InstalledProductsRegKey, false);

                if (targetKey != null)
                    return targetKey;
            }
            return null;
        }
    }
}
