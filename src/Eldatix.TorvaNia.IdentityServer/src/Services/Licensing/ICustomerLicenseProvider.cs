/*
 * Supplies the customer licence through either a blocking call or an asynchronous call.
 */
using Eldatix.TorvaNia.Licensing.Data;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Services.Licensing
{
    public interface ICustomerLicenseProvider
    {
        CustomerLicense GetLicense();

        Task<CustomerLicense> GetLicenseAsync();
    }
}
