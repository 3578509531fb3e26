/*
 * The synchronous counterpart of AsyncWorker. A background task calls DoWork, reports any
 * exception to the failure event source and keeps looping until the token is cancelled. Between
 * passes it waits IntervalMsPartial if that is set, else IntervalMs. DoCleanUp runs once in the
 * finally block when the loop ends.
 */
namespace Eldatix.TorvaNia.Domain.Services
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Domain.Services.EventSource;

    public abstract class Worker
    {
        public string Name { get; protected set; }
        protected readonly int IntervalMs;
        protected int? IntervalMsPartial;
        protected readonly IFailureEventSource EventSource;

        protected abstract void DoWork(CancellationToken token);

        protected Worker(int intervalMs, IFailureEventSource eventSource)
        {
            IntervalMs = intervalMs;
            EventSource = eventSource;
        }

        /// <summary>
        /// Returns a completed task at once. DoWork runs synchronously on the pool thread inside
        /// the loop, so a long pass delays the next check of the token.
        /// </summary>
        public virtual Task RunAsync(CancellationToken token)
        {
            var _ = Task.Run(async () =>
            {
                try
                {
                    while (!token.IsCancellationRequested)
                    {
                        RunInternal(token);
                        await Task.Delay(IntervalMsPartial ?? IntervalMs, token);
                    }
                }
                catch (TaskCanceledException)
                {
                    // ignored
                }
                finally
                {
                    DoCleanUp();
                }
            });
            return Task.CompletedTask;
        }

        protected virtual void DoCleanUp()
        {
            // use this method instead of inheriting  IDisposable 
        } 
        
        private void RunInternal(CancellationToken token)
        {
            try
            {
                DoWork(token);
            }
            catch (Exception e)
            {
                EventSource.Failure(e);
            }
        }
    }
}
