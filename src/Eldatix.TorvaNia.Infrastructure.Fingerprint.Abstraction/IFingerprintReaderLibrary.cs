using System;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Infrastructure.Fingerprint.Abstraction
{
    public delegate void FingerprintCapturedHandler(FingerprintCaptureEventArgs args);

    public delegate void FingerprintErrorHandler(FingerprintErrorEventArgs args);

    /// <summary>
    /// A fingerprint reader's runtime library.
    /// </summary>
    public interface IFingerprintReaderLibrary
    {
        bool IsLibraryAvailable { get; }

        /// <summary>
        /// Whether a reader is connected.
        /// </summary>
        bool IsReaderAvailable { get; }

        /// <summary>
        /// A finger was read while capturing (Fmd: the captured fingerprint data, or an error).
        /// </summary>
        event FingerprintCapturedHandler Captured;

        /// <summary>
        /// The reader failed while capturing.
        /// </summary>
        event FingerprintErrorHandler Error;

        string GetDeviceInfo();

        void StartCapturing();

        void StopCapturing();

        /// <summary>
        /// Builds a template from the samples read; throws FingerprintLibraryException on a library error.
        /// </summary>
        EnrollmentResult Enroll(string[] fmds);

        /// <summary>
        /// The stored templates that match the captured fingerprint.
        /// </summary>
        IEnumerable<string> Identify(string capturedFingerprint, string[] templates);
    }

    public class FingerprintCaptureEventArgs : EventArgs
    {
        public string Fmd { get; set; }

        public bool HasError { get; set; }

        public string ErrorReason { get; set; }
    }

    public class FingerprintErrorEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }

    public enum EnrollmentResultCode
    {
        /// <summary>
        /// Enough samples: Fmd holds the template.
        /// </summary>
        Success,

        /// <summary>
        /// The samples fit, more are needed.
        /// </summary>
        Ok,

        /// <summary>
        /// The samples do not make a template; enrolment starts over.
        /// </summary>
        NotEnoughSampleForEnroll
    }

    public class EnrollmentResult
    {
        public EnrollmentResultCode Result { get; set; }

        public string Fmd { get; set; }
    }

    public class FingerprintLibraryException : Exception
    {
        public FingerprintLibraryException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
