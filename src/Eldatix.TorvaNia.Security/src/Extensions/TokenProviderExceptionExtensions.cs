using System;
using System.Linq;
using System.Net;

namespace Eldatix.TorvaNia.Security.Extensions
{
    public static class TokenProviderExceptionExtensions
    {
        /// <summary>
        /// True when the exception, one of its inner exceptions or one of an aggregate's exceptions is a failed token
        /// request whose token server could not be reached: no HTTP reply at all, or a reply that the server (or the
        /// proxy in front of it) is not there (404, 502, 503, 504).
        /// </summary>
        public static bool ContainsTokenProviderNotAvailable(this Exception exception)
        {
            if (exception == null)
                return false;

            if (exception is TokenProviderException tokenProviderException)
            {
                var status = tokenProviderException.HttpStatusCode;
                return status == 0
                    || status == HttpStatusCode.NotFound
                    || status == HttpStatusCode.BadGateway
                    || status == HttpStatusCode.ServiceUnavailable
                    || status == HttpStatusCode.GatewayTimeout;
            }

            if (exception is AggregateException aggregateException)
                return aggregateException.InnerExceptions.Any(inner => inner.ContainsTokenProviderNotAvailable());

            return exception.InnerException.ContainsTokenProviderNotAvailable();
        }
    }
}
