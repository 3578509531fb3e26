using System;
using System.IO;
using Eldatix.CD.Deployment.Metadata;
using Eldatix.TorvaNia.Licensing.Data;
using TorvaNia.Installer.Common.Settings;

namespace TorvaNia.Installer.Common
{
    /// <summary>
    /// Installer helpers: brand and install root from the deployment registry entries, portal
    /// address form, license file selection and reading.
    /// </summary>
    public static class CommonHelper
    {
        public static string GetRegistryBrand()
        {
            return DeploymentEnvironment.Brand;
        }

        public static string GetRegistryInstallPath()
        {
            return DeploymentEnvironment.InstallRoot;
        }

        /// <summary>
        /// Trims the address, adds https:// when no scheme is given and drops trailing slashes,
        /// so paths can be appended with a leading slash.
        /// </summary>
        public static string UpdateUri(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                return string.Empty;
            }

            uri = uri.Trim();
            if (!uri.Contains("://"))
            {
                uri = "https://" + uri;
            }

            return uri.TrimEnd('/');
        }

        /// <summary>
        /// Returns the license when the file's signature verifies with the configured license
        /// signature key; otherwise null and the reason in errorMessage.
        /// </summary>
        public static CustomerLicense ParseLicenceFile(string path, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                errorMessage = $"License file '{path}' not found";
                return null;
            }

            try
            {
                return LicenseFile.Read(path, EnvironmentSettings.Instance?.Security?.LicenseSignatureKey);
            }
            catch (Exception ex)
            {
                TempLogger.Instance.Write(ex);
                errorMessage = $"License file cannot be read - {ex.Message}";
                return null;
            }
        }

        /// <summary>
        /// Lets the user pick a license file, starting in the folder of the given path. Returns
        /// null when the dialog is cancelled.
        /// </summary>
        public static string SearchLicenseFile(string path)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "License files (*.lic)|*.lic|All files (*.*)|*.*",
                CheckFileExists = true
            };

            if (!string.IsNullOrWhiteSpace(path))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(path);
            }

            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
