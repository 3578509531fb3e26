using System.Web.Http;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Controllers
{
    public class UserSettingsController : ApiController
    {
        private readonly IUserSettingsService _service;

        public UserSettingsController(IUserSettingsService service)
        {
            _service = service;
        }

        /// <summary>
        /// The signed-in user's own settings.
        /// </summary>
        [HttpGet]
        public IHttpActionResult Get()
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            return Ok(_service.Get(null));
        }
    }
}
