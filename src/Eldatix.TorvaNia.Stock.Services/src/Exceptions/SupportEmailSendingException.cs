/*
 * Sealed exception that only wraps a message and an inner exception, passing both to the base
 * Exception.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Services.Exceptions
{
    public sealed class SupportEmailSendingException : Exception
    {
        public SupportEmailSendingException(string message, Exception exception)
            : base(message, exception)
        {
        }
    }
}
