/*
 * Exception type thrown by the Verify methods when the package check returns false, meaning the
 * manifest signature or the content checksums do not match. It has only the standard constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.Manager.Pkg.Verification.Exceptions
{
    /// <summary>
    /// Represents errors that occure when computed signature
    /// do not equal signature included with package or invalid signature was provided.
    /// </summary>
    public class InvalidSignatureException : Exception
    {
        public InvalidSignatureException()
        {
        }

        public InvalidSignatureException(string message) : base(message)
        {
        }

        public InvalidSignatureException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// This serialization constructor passes the SerializationInfo straight to the base
        /// Exception and adds no fields of its own.
        /// </summary>
        protected InvalidSignatureException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
