/*
 * Exposes CustomerSettingsView entities read-only through the shared base controller, pairing the
 * injected read-only service with a validation service that checks nothing and passing "Get" to
 * the base.
 */
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.AccessControl;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Controllers
{
    public class CustomerSettingsViewController : ReadOnlyEntityController<CustomerSettingsView>
    {
        public CustomerSettingsViewController
        (
            IReadOnlyService<CustomerSettingsView> service) : base(
            service,
            new EmptyValidationService<CustomerSettingsView>(),
            "Get")
        {
        }
    }
}
