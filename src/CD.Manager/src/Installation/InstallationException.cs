/*
 * Exception type for installation failures, with the standard constructors plus the serialization
 * constructor needed for [Serializable].
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.Manager.Installation
{
    [Serializable]
    public class InstallationException : Exception
    {
        public InstallationException() { }
        public InstallationException(string message) : base(message) { }
        public InstallationException(string message, Exception inner) : base(message, inner) { }

        protected InstallationException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
