/*
 * Defines the manager's exception types, each with the usual four constructors: none, message,
 * message with inner exception, and serialization. Two internal types derive from
 * PrerequisiteException, so a handler for that base type also catches them. The other types derive
 * directly from Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.Manager.Exceptions
{
    [Serializable]
    public class ElevationException : Exception
    {
        public ElevationException()
        {
        }

        public ElevationException(string message) : base(message)
        {
        }

        public ElevationException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// The serialization constructor passes info and context to Exception, so a deserialized
        /// instance gets back its message and inner exception.
        /// </summary>
        protected ElevationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class HttpApiException : Exception
    {
        public HttpApiException()
        {
        }

        public HttpApiException(string message) : base(message)
        {
        }

        public HttpApiException(string message, Exception inner) : base(message, inner)
        {
        }

        protected HttpApiException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class InitializationException : Exception
    {
        public InitializationException()
        {
        }

        public InitializationException(string message) : base(message)
        {
        }

        public InitializationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected InitializationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class InstallationPlannerException : Exception
    {
        public InstallationPlannerException()
        {
        }

        public InstallationPlannerException(string message) : base(message)
        {
        }

        public InstallationPlannerException(string message, Exception inner) : base(message, inner)
        {
        }

        protected InstallationPlannerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Internal, so code outside this assembly can catch it only as PrerequisiteException.
    /// </summary>
    internal class InstallPrerequisiteException : PrerequisiteException
    {
        public InstallPrerequisiteException()
        {
        }

        public InstallPrerequisiteException(string message) : base(message)
        {
        }

        public InstallPrerequisiteException(string message, Exception inner) : base(message, inner)
        {
        }

        protected InstallPrerequisiteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class PortException : Exception
    {
        public PortException()
        {
        }

        public PortException(string message) : base(message)
        {
        }

        public PortException(string message, Exception inner) : base(message, inner)
        {
        }

        protected PortException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class PrerequisiteException : Exception
    {
        public PrerequisiteException()
        {
        }

        public PrerequisiteException(string message) : base(message)
        {
        }

        public PrerequisiteException(string message, Exception inner) : base(message, inner)
        {
        }

        protected PrerequisiteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class RestartWindowsException : Exception
    {
        public RestartWindowsException()
        {
        }

        public RestartWindowsException(string message) : base(message)
        {
        }

        public RestartWindowsException(string message, Exception inner) : base(message, inner)
        {
        }

        protected RestartWindowsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal to the assembly.
    /// </summary>
    [Serializable]
    class ServiceInstallerException : Exception
    {
        public ServiceInstallerException()
        {
        }

        public ServiceInstallerException(string message) : base(message)
        {
        }

        public ServiceInstallerException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ServiceInstallerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A sibling of InstallPrerequisiteException under the same base, so code can tell install and
    /// uninstall failures apart or catch both together.
    /// </summary>
    internal class UninstallPrerequisiteException : PrerequisiteException
    {
        public UninstallPrerequisiteException()
        {
        }

        public UninstallPrerequisiteException(string message) : base(message)
        {
        }

        public UninstallPrerequisiteException(string message, Exception inner) : base(message, inner)
        {
        }

        protected UninstallPrerequisiteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
