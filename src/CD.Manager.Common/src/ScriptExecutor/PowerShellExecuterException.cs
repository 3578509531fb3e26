/*
 * Exception thrown by PowerShellExecutor.ThrowIfNotSuccess when a script's exit code is non-zero;
 * it adds no data and passes every argument to Exception.
 */
using System;

namespace Eldatix.CD.Manager.Common.ScriptExecutor {
    internal class PowerShellExecuterException : Exception {
        public PowerShellExecuterException() {
        }

        public PowerShellExecuterException(string message) : base(message) {
        }

        public PowerShellExecuterException(string message, Exception innerException) : base(message,
            innerException) {
        }

        /// <summary>
        /// Lets the runtime rebuild the exception from serialized data.
        /// </summary>
        protected PowerShellExecuterException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) {
        }
    }
}
