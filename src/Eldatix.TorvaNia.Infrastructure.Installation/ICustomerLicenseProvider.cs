using Eldatix.TorvaNia.Licensing.Data;

namespace Eldatix.TorvaNia.Infrastructure.Installation
{
    /// <summary>
    /// Gives the licence of the installation's customer; null when there is none.
    /// </summary>
    public interface ICustomerLicenseProvider
    {
        CustomerLicense GetLicense();
    }
}
