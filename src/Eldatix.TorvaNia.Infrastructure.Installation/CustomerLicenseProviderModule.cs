using Autofac;
using Eldatix.TorvaNia.Licensing;
using Eldatix.TorvaNia.Licensing.Data;

namespace Eldatix.TorvaNia.Infrastructure.Installation
{
    /// <summary>
    /// Registers the licence provider of the installation.
    /// </summary>
    public class CustomerLicenseProviderModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<CustomerLicenseProvider>().As<ICustomerLicenseProvider>().SingleInstance();
        }
    }

    /// <summary>
    /// The installation's licence, as the licensing library reads and verifies it.
    /// </summary>
    public class CustomerLicenseProvider : CustomerLicenseProviderBase, ICustomerLicenseProvider
    {
        CustomerLicense ICustomerLicenseProvider.GetLicense()
        {
            return GetLicense();
        }
    }
}
