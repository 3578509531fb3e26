/*
 * Checks whether an application manifest fits the current machine by platform and minimum OS
 * version, collecting localized error messages. The constructor captures the manifest's values and
 * the machine's values once; Validate rebuilds the error list under a lock and returns true when
 * it ends up empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eldatix.CD.Deployment.Contract;
using Eldatix.CD.Deployment.Contract.Application;
using Eldatix.CD.Manager.Localization;

namespace Eldatix.CD.Manager.Applications
{
    public class PlatformValidationResult
    {
        private readonly IList<string> _errors;
        private readonly object _errorsLock;

        public IEnumerable<string> Errors
        {
            get { lock (_errorsLock) return _errors; }
        }

        public PlatformValidationResult(ApplicationManifest applicationManifest)
        {
            _errors     = new List<string>();
            _errorsLock = new object();

            AppPlatform            = applicationManifest.Platform;
            // A 64-bit OS counts as Any and so accepts every application platform; a 32-bit OS is
            // X86 and accepts only Any or X86 applications.
            OsPlatform             = Environment.Is64BitOperatingSystem ? PlatformEnum.Any : PlatformEnum.X86;
            MinRequiredOsVersion = applicationManifest.MinRequiredOsVersion;
            OsVersion              = Environment.OSVersion.Version;
        }

        public bool Validate()
        {
            lock (_errorsLock)
            {
                // Clearing first means a repeated call reports only its own findings instead of
                // adding to earlier ones.
                _errors.Clear();

                if (!IsPlatformValid())
                {
                    _errors.Add(string.Format(LocalizedStrings.InvalidPlatform, AppPlatform));
                }

                if (!IsOsVersionValid())
                {
                    _errors.Add(string.Format(LocalizedStrings.InvalidOsVersion, MinRequiredOsVersion));
                }

                return !_errors.Any();
            }
        }

        private bool IsPlatformValid()
        {
            if
            (
                AppPlatform == PlatformEnum.Any ||
                OsPlatform == PlatformEnum.Any
            )
            {
                return true;
            }

            return AppPlatform == OsPlatform;
        }

        private bool IsOsVersionValid()
        {
            if (MinRequiredOsVersion == null)
            {
                return true;
            }

            // Example: OS 6.1.7601 against a minimum of 6.2 fails and adds the InvalidOsVersion
            // message formatted with 6.2; a null minimum passes without comparing.
            return OsVersion >= MinRequiredOsVersion;
        }

        public PlatformEnum   AppPlatform            { get; }
        public PlatformEnum   OsPlatform             { get; }
        public Version        MinRequiredOsVersion { get; }
        public Version        OsVersion              { get; }
    }
}
