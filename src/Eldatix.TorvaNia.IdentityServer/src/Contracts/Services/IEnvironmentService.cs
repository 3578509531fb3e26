/*
 * Looks up a CultureInfo for a customer short name, optionally for a user name. The result may be
 * null.
 */
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    public interface IEnvironmentService
    {
        Task<CultureInfo?> GetCultureInfoAsync(string shortName, string? userName = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
