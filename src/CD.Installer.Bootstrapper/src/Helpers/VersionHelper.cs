using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.CD.Installer.Bootstrapper.Models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;

namespace Eldatix.CD.Installer.Bootstrapper.Helpers
{
    /// <summary>
    /// Finds the installed products of the family (from the uninstall entries) and decides
    /// whether this bundle can upgrade them.
    /// </summary>
    public static class VersionHelper
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public static BootstrapperApplication CurrentBootstrapper { get; set; }

        public static bool IsSomeProductInstalled()
        {
            return GetInstalledProducts().Any();
        }

        /// <summary>
        /// UpgradeSupported is false when an installed product is older than the lowest version
        /// that can be upgraded (its version is then put in UnsupportedVersionInstalled).
        /// UpgradeEnabled is true when the installed Manager is older than this bundle.
        /// </summary>
        public static Dictionary<string, bool> IsUpgradePossible()
        {
            var products = GetInstalledProducts();
            var variables = CurrentBootstrapper.Engine.StringVariables;
            var unsupported = products.Where(p => p.ProductVersion < Constants.LowestVersionUpgradeSupported)
                                      .OrderBy(p => p.ProductVersion)
                                      .FirstOrDefault();
            if (unsupported != null)
            {
                variables[Constants.VarUnsupportedVersionInstalled] = unsupported.ProductVersion.ToString();
            }

            var bundleVersion = new Version(variables[Constants.VarInstallerVersion]);
            var manager = products.Where(p => p.UpgradeCode == Constants.ManagerBundleUpgradeCode || p.UpgradeCode == Constants.ManagerMsiUpgradeCode)
                                  .OrderByDescending(p => p.ProductVersion)
                                  .FirstOrDefault();

            return new Dictionary<string, bool>
            {
                { Constants.UpgradeSupportedKey, unsupported == null },
                { Constants.UpgradeEnabledKey, manager != null && manager.ProductVersion < bundleVersion }
            };
        }

        /// <summary>
        /// Bundles are matched by BundleUpgradeCode, packages by their product name, in both
        /// registry views.
        /// </summary>
        private static List<CDProduct> GetInstalledProducts()
        {
            var products = new List<CDProduct>();
            foreach (var view in new[] { RegistryView.Registry32, RegistryView.Registry64 })
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var uninstall = baseKey.OpenSubKey(UninstallKey, false))
                {
                    if (uninstall == null)
                    {
                        continue;
                    }

                    foreach (var productCode in uninstall.GetSubKeyNames())
                    {
                        using (var product = uninstall.OpenSubKey(productCode, false))
                        {
                            var version = product?.GetValue("DisplayVersion") as string;
                            if (!Version.TryParse(version, out _) || products.Any(p => p.ProductCode == productCode))
                            {
                                continue;
                            }

                            var bundleUpgradeCodes = product.GetValue("BundleUpgradeCode") as string[] ?? new string[0];
                            foreach (var bundle in Constants.AdveonBundles.Where(b => bundleUpgradeCodes.Any(c => c.Trim('{', '}').Equals(b.Key, StringComparison.OrdinalIgnoreCase))))
                            {
                                products.Add(new CDProduct(bundle.Key, productCode, version, bundle.Value, CDProductType.Bundle));
                            }

                            var displayName = product.GetValue("DisplayName") as string;
                            foreach (var package in Constants.AdveonProducts.Where(p => p.Value == displayName))
                            {
                                products.Add(new CDProduct(package.Key, productCode, version, package.Value, CDProductType.Msi));
                            }
                        }
                    }
                }
            }

            return products;
        }
    }
}
