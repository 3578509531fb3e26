using System;
using System.Linq;

namespace Eldatix.TorvaNia.Infrastructure.Application.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// True for a cancellation, also when it is wrapped in an AggregateException whose inner
        /// exceptions are all cancellations.
        /// </summary>
        public static bool IsOperationCanceledException(this Exception exception)
        {
            if (exception is OperationCanceledException)
            {
                return true;
            }

            if (exception is AggregateException aggregateException)
            {
                var inner = aggregateException.Flatten().InnerExceptions;
                return inner.Count > 0 && inner.All(x => x.IsOperationCanceledException());
            }

            return false;
        }

        /// <summary>
        /// Cancellations are not failures, so they are not reported.
        /// </summary>
        public static bool IsTrackeableException(this Exception exception)
        {
            return exception != null && !exception.IsOperationCanceledException();
        }
    }
}
