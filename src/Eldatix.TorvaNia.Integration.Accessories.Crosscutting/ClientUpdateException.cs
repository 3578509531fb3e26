using System;

namespace Eldatix.TorvaNia.Integration.Accessories.Crosscutting
{
    /// <summary>
    /// The updater failed; the message tells the command and its exit code.
    /// </summary>
    public class ClientUpdateException : Exception
    {
        public ClientUpdateException(string message) : base(message)
        {
        }
    }
}
