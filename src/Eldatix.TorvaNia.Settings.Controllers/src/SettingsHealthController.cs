/*
 * Health endpoint for the settings module; all of its behavior comes from HealthController.
 */
using Eldatix.TorvaNia.Application;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public class SettingsHealthController : HealthController
    {
        public SettingsHealthController()
        {
        }
    }
}
