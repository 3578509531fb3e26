// Stand-in for the Eldatix.TorvaNia.Licensing library (not the real library).
using System;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Licensing.Data;

namespace Eldatix.TorvaNia.Licensing
{
    /// <summary>
    /// The real base reads and verifies a signed licence file. This stand-in can verify no
    /// signature, so it always refuses: there is never a licence.
    /// </summary>
    public abstract class CustomerLicenseProviderBase
    {
        /// <summary>
        /// The key that the licence signature is checked with (unused here: nothing is verified).
        /// </summary>
        protected virtual string LicenseSignatureKey => null;

        public CustomerLicense GetLicense()
        {
            OnLogLicenseNotFound(GetCDRoot());
            return null;
        }

        public Task<CustomerLicense> GetLicenseAsync()
        {
            return Task.FromResult(GetLicense());
        }

        /// <summary>
        /// The installation root under which the licence file is looked for.
        /// </summary>
        protected virtual string GetCDRoot()
        {
            return null;
        }

        /// <summary>
        /// Checks a read licence; never reached here, as no licence is ever read.
        /// </summary>
        protected virtual bool OnValidateLicense(CustomerLicense license)
        {
            return false;
        }

        protected virtual void OnLogInvalidHardwareKey(string hardwareKey, string licenseHardwareKey) { }

        protected virtual void OnLogLicenseNotFound(string licenseFilePath) { }

        protected virtual void OnLogLoadingLicenseFileFailed(Exception exception) { }

        protected virtual void OnLogObtainingHardwareKeyFailed(Exception exception) { }

        protected virtual void OnLogPathNotFound(string path) { }

        protected virtual void OnLogLogFolderNotFound(string logFolderPath) { }

        protected virtual void OnLogCheckingLogFilesFailed(Exception exception) { }

        protected virtual void OnLogLatestLogFileFound(string filePath, DateTimeOffset? lastWriteTime) { }

        protected virtual void OnLogLicenseDisabledDueToTimeShift() { }
    }
}
