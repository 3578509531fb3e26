using System;
using System.Data.Entity.Infrastructure;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Infrastructure.EntityFramework
{
    /// <summary>
    ///     An execution strategy that is optimized for SQL Azure.
    /// </summary>
    public class SuspendableSqlAzureExecutionStrategy : IDbExecutionStrategy
    {
        /// <summary>
        /// Held in the logical call context, so the flag flows into calls and async continuations
        /// on the same logical flow. When never set, it reads as false.
        /// </summary>
        public static bool Suspend
        {
            set { CallContext.LogicalSetData("SuspendExecutionStrategy", value); }
            get { return (bool?)CallContext.LogicalGetData("SuspendExecutionStrategy") ?? false; }
        }

        private readonly IDbExecutionStrategy _azureExecutionStrategy;

        /// <summary>
        ///     Constructs a <see cref="SuspendableSqlAzureExecutionStrategy" />.
        /// </summary>
        public SuspendableSqlAzureExecutionStrategy()
        {
            _azureExecutionStrategy = new SelvovelSqlAzureExecutionStrategy();
        }

        /// <summary>
        ///     A value indicating whether this <see cref="SuspendableSqlAzureExecutionStrategy" /> will retry the execution
        ///     after a connection failure.
        /// </summary>
        public bool RetriesOnFailure => !Suspend;

        /// <summary>
        ///     Executes the specified operation.
        /// </summary>
        /// <param name="operation">The delegate representing an operation to be executed.</param>
        public virtual void Execute(Action operation)
        {
            // While suspended, the operation runs once with no retry. This is the path for calls
            // nested inside an outer strategy, or for callers who set Suspend themselves.
            if (!RetriesOnFailure)
            {
                operation();
                return;
            }

            try
            {
                // Suspending during the inner run makes nested Execute calls from the operation
                // run directly, instead of starting a second retry loop.
                Suspend = true;
                _azureExecutionStrategy.Execute(operation);
            }
            finally
            {
                // Resets to false rather than restoring the old value. This branch is only reached
                // when the flag was already false.
                Suspend = false;
            }
        }

        /// <summary>
        ///     Executes the specified operation and returns the result.
        /// </summary>
        /// <typeparam name="T">The type of the result.</typeparam>
        /// <param name="operation">The delegate representing an operation to be executed.</param>
        /// <returns>The result from the operation.</returns>
        public virtual TResult Execute<TResult>(Func<TResult> operation)
        {
            if (!RetriesOnFailure)
            {
                return operation();
            }

            try
            {
                Suspend = true;
                return _azureExecutionStrategy.Execute(operation);
            }
            finally
            {
                Suspend = false;
            }
        }

        /// <summary>
        ///     Executes the specified asynchronous operation.
        /// </summary>
        /// <param name="cancellationToken">
        ///     A cancellation token used to cancel the retry operation, but not operations that are
        ///     already in flight or that already completed successfully.
        /// </param>
        /// <returns>A task that will run to completion if the original task completes successfully (either the
        /// first time or after retrying transient failures). If the task fails with a non-transient error or
        /// the retry limit is reached, the returned task will become faulted and the exception must be observed.</returns>
        /// <param name="operation">
        ///     A function that returns a started task (also known as "hot" task).
        /// </param>
        public virtual async Task ExecuteAsync(Func<Task> operation, CancellationToken cancellationToken)
        {
            // Same rule as the synchronous overloads. A value set inside this async method reaches
            // the awaited operation but does not flow back to the caller.
            if (!RetriesOnFailure)
            {
                await operation();
                return;
            }

            try
            {
                Suspend = true;
                await _azureExecutionStrategy.ExecuteAsync(operation, cancellationToken);
            }
            finally
            {
                Suspend = false;
            }
        }

        /// <summary>
        ///     Executes the specified asynchronous operation and returns the result.
        /// </summary>
        /// <param name="cancellationToken">
        ///     A cancellation token used to cancel the retry operation, but not operations that are
        ///     already in flight or that already completed successfully.
        /// </param>
        /// <returns>A task that will run to completion if the original task completes successfully (either the
        /// first time or after retrying transient failures). If the task fails with a non-transient error or
        /// the retry limit is reached, the returned task will become faulted and the exception must be observed.</returns>        /// <param name="operation">
        ///     A function that returns a started task (also known as "hot" task).
        /// </param>
        public virtual async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> operation, CancellationToken cancellationToken)
        {
            if (!RetriesOnFailure)
            {
                return await operation();
            }

            try
            {
                Suspend = true;
                return await _azureExecutionStrategy.ExecuteAsync(operation, cancellationToken);
            }
            finally
            {
                Suspend = false;
            }
        }
    }
}
