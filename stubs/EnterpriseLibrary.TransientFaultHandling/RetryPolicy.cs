// Stand-in for the Enterprise Library Transient Fault Handling Application Block (not the real library).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling
{
    public interface ITransientErrorDetectionStrategy
    {
        bool IsTransient(Exception ex);
    }

    public delegate bool ShouldRetry(int retryCount, Exception lastException, out TimeSpan delay);

    public abstract class RetryStrategy
    {
        public abstract ShouldRetry GetShouldRetry();
    }

    /// <summary>
    /// Delay grows as (2^n - 1) times a random delta around deltaBackoff, plus minBackoff, capped
    /// at maxBackoff.
    /// </summary>
    public class ExponentialBackoff : RetryStrategy
    {
        private readonly int _retryCount;
        private readonly TimeSpan _minBackoff;
        private readonly TimeSpan _maxBackoff;
        private readonly TimeSpan _deltaBackoff;

        public ExponentialBackoff(int retryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
        {
            _retryCount = retryCount;
            _minBackoff = minBackoff;
            _maxBackoff = maxBackoff;
            _deltaBackoff = deltaBackoff;
        }

        public override ShouldRetry GetShouldRetry()
        {
            var random = new Random();
            return (int currentRetryCount, Exception lastException, out TimeSpan delay) =>
            {
                if (currentRetryCount < _retryCount)
                {
                    var delta = (int)((Math.Pow(2.0, currentRetryCount) - 1.0) * random.Next((int)(_deltaBackoff.TotalMilliseconds * 0.8), (int)(_deltaBackoff.TotalMilliseconds * 1.2)));
                    var interval = (int)Math.Min(_minBackoff.TotalMilliseconds + delta, _maxBackoff.TotalMilliseconds);
                    delay = TimeSpan.FromMilliseconds(interval);
                    return true;
                }

                delay = TimeSpan.Zero;
                return false;
            };
        }
    }

    public class RetryPolicy
    {
        private readonly RetryStrategy _retryStrategy;

        public RetryPolicy(ITransientErrorDetectionStrategy errorDetectionStrategy, RetryStrategy retryStrategy)
        {
            ErrorDetectionStrategy = errorDetectionStrategy;
            _retryStrategy = retryStrategy;
        }

        public ITransientErrorDetectionStrategy ErrorDetectionStrategy { get; }

        public Task ExecuteAsync(Func<Task> taskAction, CancellationToken cancellationToken)
        {
            return ExecuteAsync(async () => { await taskAction(); return true; }, cancellationToken);
        }

        public async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> taskFunc, CancellationToken cancellationToken)
        {
            var shouldRetry = _retryStrategy.GetShouldRetry();
            for (var retryCount = 0; ; retryCount++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                TimeSpan delay;
                try
                {
                    return await taskFunc();
                }
                catch (Exception ex) when (ErrorDetectionStrategy.IsTransient(ex) && shouldRetry(retryCount, ex, out delay))
                {
                }
                // This stub waits the strategy's delay before every retry, the first included; in
                // the library, a strategy with FastFirstRetry set (the default) makes its first
                // retry at once.
                await Task.Delay(delay, cancellationToken);
            }
        }
    }

    public class RetryPolicy<T> : RetryPolicy where T : ITransientErrorDetectionStrategy, new()
    {
        public RetryPolicy(RetryStrategy retryStrategy) : base(new T(), retryStrategy)
        {
        }
    }
}
