/*
 * Exception type thrown when the check itself cannot run. Examples are a public key that cannot be
 * loaded or an error while reading the archive or manifest. The original error is kept as the
 * inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.Manager.Pkg.Verification.Exceptions
{
    /// <summary>
    /// Represents errors that occure during signature verification.
    /// </summary>
    public class SignatureValidationException : Exception
    {
        public SignatureValidationException()
        {
        }

        public SignatureValidationException(string message) : base(message)
        {
        }

        public SignatureValidationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected SignatureValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
