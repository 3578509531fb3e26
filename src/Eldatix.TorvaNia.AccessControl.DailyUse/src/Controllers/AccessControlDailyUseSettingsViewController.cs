/*
 * Serves the daily-use access-control settings view: a GET answers 400 with the model state when
 * it is invalid, else 200 with whatever the injected settings view service's Get returns.
 */
using System.Web.Http;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Controllers
{
    public class AccessControlDailyUseSettingsViewController : ApiController
    {
        private readonly IDailyUseAccessControlSettingsViewService _service;

        public AccessControlDailyUseSettingsViewController(IDailyUseAccessControlSettingsViewService service)
        {
            _service = service;
        }

        [HttpGet]
        public IHttpActionResult Get()
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            return Ok(_service.Get());
        }
    }
}
