/*
 * Decides whether a failed SQL operation is retried, extending the EF SQL Azure retry rules with
 * extra error numbers and message texts, and logs each decision. Two flags carry the outcome:
 * isTransient chooses whether to retry, while isMajor only chooses whether anything is logged.
 */
using System;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;
using System.Threading;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Infrastructure.EntityFramework
{
    public class SelvovelSqlAzureExecutionStrategy : SqlAzureExecutionStrategy
    {
        /// <summary>
        /// These are passed to the base strategy: at most six retries, with the delay between
        /// attempts capped at 30 seconds.
        /// </summary>
        private const int MaxRetryCount = 6;
        private static readonly TimeSpan MaxDelay = TimeSpan.FromSeconds(30);

        public SelvovelSqlAzureExecutionStrategy()
            : base(MaxRetryCount, MaxDelay)
        {
        }

        protected override bool ShouldRetryOn(Exception exception)
        {
            int customerId;
            // Customer id and user name come from the current thread principal and are used only
            // in the log events.
            Thread.CurrentPrincipal.TryGetCustomerId(out customerId);
            string userName = Thread.CurrentPrincipal.GetUserName();

            var isTransient = false;
            // Starts true, so every error is logged unless a SqlError below clears it; clearing it
            // never changes the retry decision.
            var isMajor = true;

            var sqlException = exception as SqlException;
            if (sqlException != null)
            {
                foreach (SqlError error in sqlException.Errors)
                {
                    // Error 19 marks the exception transient. Errors 208 and 207 with the named
                    // object in the message, or 2627, only silence logging.
                    switch (error.Number)
                    {
                        case 19:
                            isTransient = true;
                            break;
                        case 208:
                            if (error.Message?.Contains("'dbo.EdmMetadata'") ?? false)
                            {
                                isMajor = false;
                            }

                            break;
                        case 207:
                            if (error.Message?.Contains("'CreatedOn'") ?? false)
                            {
                                isMajor = false;
                            }

                            break;
                        case 2627:
                            isMajor = false;
                            break;
                    }
                }
            }

            // Because && binds tighter than ||, the first three texts are tested only while
            // isTransient is false, and the last is tested always. Either way, a match anywhere in
            // the lowercased exception text, including inner exceptions, sets isTransient.
            if (!isTransient && (
                                    exception != null && exception.ToString().ToLowerInvariant().Contains("Physical connection is not usable".ToLowerInvariant()) ||
                                    exception != null && exception.ToString().ToLowerInvariant().Contains("Timeout expired".ToLowerInvariant()) ||
                                    exception != null && exception.ToString().ToLowerInvariant().Contains("A severe error occurred on the current command".ToLowerInvariant())) ||
                                exception != null && exception.ToString().ToLowerInvariant().Contains("BeginExecuteReader requires an open and available Connection".ToLowerInvariant()))
            {
                isTransient = true;
            }

            // Anything the base SQL Azure rules treat as transient is also retried.
            isTransient = isTransient || base.ShouldRetryOn(exception);
            if (isMajor)
            {
                // Transient errors log only the message. Non-transient ones log the full exception
                // text, and a null exception logs nothing.
                if (isTransient)
                {
                    InfrastructureEventSource.Log.RetryingTransientSQLError(customerId, userName, exception?.Message);
                }
                else if (exception != null)
                {
                    InfrastructureEventSource.Log.ThrowingNonTransientSqlError(customerId, userName, exception?.ToString());
                }
            }

            return isTransient;
        }
    }
}
