/*
 * EF Core retry policy for SQL Server that retries at most three times, with delays capped at 30
 * seconds. ShouldRetryOn examines both the SQL error numbers and the full exception text.
 * Deadlocks and a fixed set of connection and timeout messages force a retry, pool-exhaustion
 * messages always prevent one, and any other exception falls back to the base transient-error
 * check. A warning is logged when a retry is chosen, unless one of the listed migration-related
 * errors was also seen.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using System;

namespace Eldatix.TorvaNia.IdentityServer.Data
{
    public class SelvovelSqlExecutionStrategy : SqlServerRetryingExecutionStrategy
    {
        public SelvovelSqlExecutionStrategy(ExecutionStrategyDependencies dependencies)
            : base(dependencies, maxRetryCount: 3, maxRetryDelay: TimeSpan.FromSeconds(30), errorNumbersToAdd: null)
        {
        }

        protected override bool ShouldRetryOn(Exception exception)
        {
            bool deadlockFound = false;
            bool isRetryableMigrationError = true;
            // ToString includes the exception type, message, inner exceptions and stack trace, so
            // the text checks below also match inner exception messages. A null exception gives an
            // empty string.
            string exceptionMessage = exception?.ToString() ?? string.Empty;
            // Pool exhaustion is detected by message text only, and it forces a false result below
            // whatever the other checks find.
            bool isConnectionPoolLimitProblem = exceptionMessage.Contains("obtaining a connection from the pool", StringComparison.InvariantCultureIgnoreCase) ||
                                       exceptionMessage.Contains("max pool size was reached", StringComparison.InvariantCultureIgnoreCase);

            if (exception is SqlException sqlException)
            {
                foreach (SqlError err in sqlException.Errors)
                {
                    switch (err.Number)
                    {
                        // Process is the deadlock victim.
                        case 1205:
                            deadlockFound = true;
                            break;
                        // For these codes the message text decides, and only
                        // isRetryableMigrationError changes. They neither force nor prevent a
                        // retry, which still depends on the other checks.
                        case 208:
                            if (err.Message?.Contains("'dbo.EdmMetadata'") == true)
                            {
                                isRetryableMigrationError = false;
                            }

                            break;
                        case 207:
                            if (err.Message?.Contains("'CreatedOn'") == true)
                            {
                                isRetryableMigrationError = false;
                            }

                            break;
                        case 2627:
                            isRetryableMigrationError = false;
                            break;
                    }
                }
            }

            // Skipped when a deadlock is already known or the pool is exhausted, because neither
            // result could change in those cases.
            if (!deadlockFound && !isConnectionPoolLimitProblem)
            {
                if (exceptionMessage.Contains("Physical connection is not usable", StringComparison.InvariantCultureIgnoreCase) ||
                   exceptionMessage.Contains("Timeout expired", StringComparison.InvariantCultureIgnoreCase) ||
                   exceptionMessage.Contains("A severe error occurred on the current command", StringComparison.InvariantCultureIgnoreCase) ||
                   exceptionMessage.Contains("BeginExecuteReader requires an open and available Connection", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Reuses deadlockFound to mean "retry regardless of the base check" for these
                    // connection and timeout messages.
                    deadlockFound = true;
                }
            }

            // Return false if we encounter a max pool size problem - adding extra connection retries will not help in such cases
            var result = !isConnectionPoolLimitProblem && (deadlockFound || base.ShouldRetryOn(exception));
            // This flag only suppresses the warning. With error 2627 present and a retry trigger
            // set, the retry still happens but nothing is logged.
            if (isRetryableMigrationError && result)
            {
                Dependencies?.Logger?.Logger?.LogWarning(@"Retrying transient SQL error {Error}.", exception?.Message);
            }

            return result;
        }
    }
}
