/*
 * A subtype of PowerShellException with no extra state. It inherits ScriptFile and its
 * serialization, and adds only the standard constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.PowerShell
{
    [Serializable]
    public class PowerShellResultException: PowerShellException
    {
        public PowerShellResultException()
            : base()
        {
        }

        public PowerShellResultException(string message)
            : base(message)
        {
        }

        public PowerShellResultException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected PowerShellResultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
