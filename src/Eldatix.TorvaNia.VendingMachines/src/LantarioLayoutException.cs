/*
 * Exception that carries a resource error token next to its message.
 */
using System;

namespace Eldatix.TorvaNia.VendingMachines
{
    public class LantarioLayoutException : Exception
    {
        public string ErrorToken { get; }

        public LantarioLayoutException(string errorToken, string message) : base(message)
        {
            ErrorToken = errorToken;
        }
    }
}
