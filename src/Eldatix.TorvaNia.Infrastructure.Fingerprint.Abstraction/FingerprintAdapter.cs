using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Infrastructure.Fingerprint.Abstraction
{
    /// <summary>
    /// Hands out the fingerprint reader library of this machine. No reader library ships with the
    /// program, so the library handed out reports itself unavailable.
    /// </summary>
    public static class FingerprintAdapter
    {
        public static IFingerprintReaderLibrary GetFingerprintReaderLibrary() => new MissingFingerprintReaderLibrary();

        private sealed class MissingFingerprintReaderLibrary : IFingerprintReaderLibrary
        {
            public bool IsLibraryAvailable => false;

            public bool IsReaderAvailable => false;

            public event FingerprintCapturedHandler Captured
            {
                add { }
                remove { }
            }

            public event FingerprintErrorHandler Error
            {
                add { }
                remove { }
            }

            public string GetDeviceInfo() => "No fingerprint reader library is installed.";

            public void StartCapturing() => throw new InvalidOperationException("No fingerprint reader library is installed.");

            public void StopCapturing() => throw new InvalidOperationException("No fingerprint reader library is installed.");

            public EnrollmentResult Enroll(string[] fmds) =>
                throw new FingerprintLibraryException("No fingerprint reader library is installed.");

            public IEnumerable<string> Identify(string capturedFingerprint, string[] templates) =>
                throw new InvalidOperationException("No fingerprint reader library is installed.");
        }
    }
}
