using System.Collections.Generic;

namespace Eldatix.TorvaNia.Infrastructure.Fingerprint.Abstraction
{
    /// <summary>
    /// A fingerprint reader's runtime library.
    /// </summary>
    public interface IFingerprintReaderLibrary
    {
        bool IsLibraryAvailable { get; }

        /// <summary>
        /// The stored templates that match the captured fingerprint.
        /// </summary>
        IEnumerable<string> Identify(string capturedFingerprint, string[] templates);
    }
}
