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

            public IEnumerable<string> Identify(string capturedFingerprint, string[] templates) =>
                throw new InvalidOperationException("No fingerprint reader library is installed.");
        }
    }
}
