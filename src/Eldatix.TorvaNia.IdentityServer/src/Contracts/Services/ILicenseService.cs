/*
 * Fetches the acceptable use policy for a culture code and brand. The result is nullable.
 */
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Controllers.License;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    public interface ILicenseService
    {
        Task<LicenseDocument?> GetAcceptableUsePolicyAsync(string cultureCode, TorvaNiaBrand brand, CancellationToken cancellationToken = default(CancellationToken));
    }
}
