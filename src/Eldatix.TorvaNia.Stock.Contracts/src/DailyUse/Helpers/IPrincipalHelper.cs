/*
 * Asynchronously gets a user group id and a user id as strings, and each call can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers
{
    public interface IPrincipalHelper
    {
        Task<string> GetUserGroupIdAsync(CancellationToken token);
        Task<string> GetUserIdAsync(CancellationToken token);
    }
}
