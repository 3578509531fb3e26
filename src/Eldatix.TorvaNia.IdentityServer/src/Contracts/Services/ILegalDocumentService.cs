/*
 * Fetches the legal documents for a brand, region, country and culture as a LicenseDocument array.
 */
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Controllers.License;

namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    public interface ILegalDocumentService
    {
        Task<LicenseDocument[]> GetLegalDocumentsAsync(TorvaNiaBrand brand, string region, string country, CultureInfo cultureInfo, CancellationToken cancellationToken = default(CancellationToken));
    }
}
