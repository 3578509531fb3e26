/*
 * Returns the general settings via ISettingGroupService under the literal group id
 * "GeneralSettings", with a factory that wraps the loaded group and values in a GeneralSettings
 * object.
 */
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Settings.Contracts;

namespace Eldatix.TorvaNia.Settings.Controllers
{
    public class GeneralSettingsController : ODataController
    {
        private readonly ISettingGroupService _service;

        public GeneralSettingsController(ISettingGroupService service)
        {
            _service = service;
        }

        [EnableQuery]
        public GeneralSettings Get()
        {
            return _service.Get("GeneralSettings",
                (group, values) => new GeneralSettings(group, values));
        }
    }
}
