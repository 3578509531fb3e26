/*
 * Enforces a per-process, per module-and-URL cooldown: a call is allowed only if no call was
 * allowed for the same key within the last window, using one in-memory timestamp per key. Reset
 * removes the timestamp, so the next check for that key is allowed.
 */
using System;
using System.Collections.Concurrent;
using Eldatix.TorvaNia.Domain.Model.RateLimiting;
using System.Threading.Tasks;
using System.Threading;

namespace Eldatix.TorvaNia.Domain.Services.RateLimiting
{
    internal sealed class RateLimitingInMemoryService : IRateLimitingService
    {
        private readonly ConcurrentDictionary<string, DateTimeOffset> _rateLimits = new ConcurrentDictionary<string, DateTimeOffset>();

        private static string GetKey(string module, string url) => module + ":" + url;

        public Task<RateLimitResult> CheckSlidingWindowAsync(string module, string url, int windowSizeInSeconds, CancellationToken cancellationToken = default)
        {
            var key = GetKey(module, url);
            var now = DateTimeOffset.UtcNow;
            var breakpoint = now.AddSeconds(-windowSizeInSeconds);
            // The stored time is replaced by now only when the key is new or its time is older
            // than the window; otherwise the earlier time stays, and the returned value tells
            // which happened.
            var actual = _rateLimits.AddOrUpdate(key, now, (_, existing) => existing < breakpoint ? now : existing);

            // With a 60-second window and the last allowed call 20.7 seconds ago, the elapsed time
            // truncates to 20, so RetryAfterSeconds is 40.
            return Task.FromResult(actual == now
                ? new RateLimitResult { IsAllowed = true }
                : new RateLimitResult { IsAllowed = false, RetryAfterSeconds = (int?)(windowSizeInSeconds - (int)(now - actual).TotalSeconds) });
        }

        public Task ResetSlidingWindowAsync(string module, string url, CancellationToken cancellationToken = default)
        {
            var key = GetKey(module, url);
            return Task.FromResult(_rateLimits.TryRemove(key, out _));
        }
    }
}
