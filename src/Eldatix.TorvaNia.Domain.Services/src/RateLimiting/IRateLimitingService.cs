using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Domain.Model.RateLimiting;

namespace Eldatix.TorvaNia.Domain.Services.RateLimiting
{
    /// <summary>
    /// Sliding-window rate limiting per module and key.
    /// </summary>
    public interface IRateLimitingService
    {
        Task<RateLimitResult> CheckSlidingWindowAsync(string module, string key, int windowSizeInSeconds, CancellationToken cancellationToken = default);

        Task ResetSlidingWindowAsync(string module, string key, CancellationToken cancellationToken = default);
    }
}
