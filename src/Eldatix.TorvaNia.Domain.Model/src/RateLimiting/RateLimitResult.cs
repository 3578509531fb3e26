/*
 * Rate-limit decision: whether the call is allowed, with an optional retry delay in seconds.
 */
namespace Eldatix.TorvaNia.Domain.Model.RateLimiting
{
    public sealed class RateLimitResult
    {
        public bool IsAllowed { get; set; }
        public int? RetryAfterSeconds { get; set; }
    }
}
