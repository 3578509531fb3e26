/*
 * Returns the diagnostics settings through the shared ISettingGroupService, passing
 * DiagnosticsSettings.SettingGroupId and a factory that builds a DiagnosticsSettings object from
 * the loaded group and its values.
 */
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public class DiagnosticsSettingsController : ODataController
    {
        private readonly ISettingGroupService _service;

        public DiagnosticsSettingsController(ISettingGroupService service)
        {
            _service = service;
        }

        [EnableQuery]
        public DiagnosticsSettings Get()
        {
            return _service.Get(DiagnosticsSettings.SettingGroupId,
                (group, values) => new DiagnosticsSettings(group, values));
        }
    }
}
