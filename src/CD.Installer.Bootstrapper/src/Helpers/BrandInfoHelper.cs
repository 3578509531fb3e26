using System;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.CD.Installer.Bootstrapper.Models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Eldatix.CD.Installer.Bootstrapper.Helpers
{
    /// <summary>
    /// Puts the brand's names into the engine variables the bundle and the screens read.
    /// </summary>
    public static class BrandInfoHelper
    {
        public static BootstrapperApplication CurrentBootstrapper { get; set; }

        public static string ManagerExePath { get; set; }

        /// <summary>
        /// The brand saved in Setup.state; without one the bundle's own brand.
        /// </summary>
        public static void FillBrandInfo(SetupSettingsRepository setupSettings)
        {
            var brand = setupSettings.Instance?.Brand;
            if (string.IsNullOrWhiteSpace(brand))
            {
                FillDefaultBrandInfo();
                return;
            }

            Fill(new DummyBrandInfo(brand));
        }

        public static void FillDefaultBrandInfo()
        {
            Fill(new DummyBrandInfo(CurrentBootstrapper.Engine.StringVariables[Constants.varBrandName]));
        }

        /// <summary>
        /// True when no brand is installed yet or the installed brand is the bundle's brand.
        /// </summary>
        public static bool IsBrandMatching()
        {
            var installedBrand = DeploymentEnvironment.Brand;
            return string.IsNullOrEmpty(installedBrand)
                   || string.Equals(installedBrand, CurrentBootstrapper.Engine.StringVariables[Constants.varBrandName], StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An unknown brand has no values, and the bundle's values stay.
        /// </summary>
        private static void Fill(DummyBrandInfo brandInfo)
        {
            var variables = CurrentBootstrapper.Engine.StringVariables;
            if (brandInfo.Name == null)
            {
                return;
            }

            variables[Constants.varBrandName] = brandInfo.Name;
            variables[Constants.varRegBrandName] = brandInfo.Name;
            variables[Constants.varBrandedAppName] = brandInfo.ApplicationName;
            variables[Constants.varManagerShortcutName] = brandInfo.ManagerShortcutName;
            variables[Constants.varPublisherName] = brandInfo.ApplicationPublisher;
        }
    }
}
