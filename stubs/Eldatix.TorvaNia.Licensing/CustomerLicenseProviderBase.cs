// Stand-in for the Eldatix.TorvaNia.Licensing library (not the real library).
using System.Threading.Tasks;
using Eldatix.TorvaNia.Licensing.Data;

namespace Eldatix.TorvaNia.Licensing
{
    /// <summary>
    /// The real base reads and verifies a signed licence file. This stand-in can verify no
    /// signature, so it always refuses: there is never a licence.
    /// </summary>
    public abstract class CustomerLicenseProviderBase
    {
        public CustomerLicense GetLicense()
        {
            return null;
        }

        public Task<CustomerLicense> GetLicenseAsync()
        {
            return Task.FromResult<CustomerLicense>(null);
        }
    }
}
