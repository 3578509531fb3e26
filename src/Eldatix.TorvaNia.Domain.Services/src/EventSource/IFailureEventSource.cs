using System;

namespace Eldatix.TorvaNia.Domain.Services.EventSource
{
    /// <summary>
    /// Failure events every module's event source writes.
    /// </summary>
    public interface IFailureEventSource
    {
        void Failure(string message);

        void Failure(Exception exception);

        void ConcurrencyConflict(string message);

        void WebRequestFailure(int customerId, string userName, string address, Exception exception);
    }
}
