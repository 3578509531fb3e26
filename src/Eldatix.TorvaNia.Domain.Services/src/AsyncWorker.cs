/*
 * Runs an asynchronous job over and over on a background task until a cancellation token fires.
 * Each pass awaits DoWorkAsync and reports any exception to the failure event source. It then
 * waits IntervalMsPartial if that is set, else IntervalMs. When the loop ends, DoCleanUpAsync runs
 * once.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Domain.Services.EventSource;

    public abstract class AsyncWorker
    { 
        protected readonly int IntervalMs;
        /// <summary>
        /// When non-null, this replaces IntervalMs for every following wait, so a subclass can set
        /// or clear it between passes.
        /// </summary>
        protected int? IntervalMsPartial;
        protected readonly IFailureEventSource EventSource;
     
        protected AsyncWorker(int intervalMs, IFailureEventSource eventSource)
        {
            IntervalMs = intervalMs;
            EventSource = eventSource;
        }

        public string Name { get; protected set; }

        /// <summary>
        /// Starts the loop with Task.Run and at once returns an already completed task, so the
        /// caller never waits for the loop or its cleanup.
        /// </summary>
        public virtual Task RunAsync(CancellationToken token)
        {        
            var task = Task.Run(async () =>
                     {
                         try
                         {
                            while (!token.IsCancellationRequested)
                            {
                                await RunInternalAsync(token).ConfigureAwait(false);
                                await Task.Delay(IntervalMsPartial ?? IntervalMs, token).ConfigureAwait(false);
                            }
                         }
                         catch (TaskCanceledException)
                         {
                             // ignored
                         }
                         finally
                         {
                             await DoCleanUpAsync().ConfigureAwait(false);
                         }
                     });
            return Task.CompletedTask;
        }

        protected virtual Task DoCleanUpAsync()
        {
            return Task.CompletedTask;
        }

        [SuppressMessage("Major Code Smell", "S1006:Method overrides should not change parameter defaults", Justification = "<Pending>")]
        protected abstract Task DoWorkAsync(CancellationToken token);

        private async Task RunInternalAsync(CancellationToken token)
        {
            try
            {
                await DoWorkAsync(token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // An exception from DoWorkAsync, including a cancellation thrown inside it, is
                // reported here, and the loop goes on to its next wait.
                EventSource.Failure(e);
            }
        }
    }
}
