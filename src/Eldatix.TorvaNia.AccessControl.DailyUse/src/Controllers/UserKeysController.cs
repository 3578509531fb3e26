using System.Net;
using System.Web.Http;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Controllers
{
    public class UserKeysController : ApiController
    {
        private readonly IDailyUseUserKeyService _service;

        public UserKeysController(IDailyUseUserKeyService service)
        {
            _service = service;
        }

        /// <summary>
        /// A one-time credential for the user who owns the key read. A key that no single user owns
        /// answers 400 with the reason's key as a JSON string.
        /// </summary>
        [HttpPost]
        public IHttpActionResult CreateOneTimeAccess([FromUri] string key, [FromUri] DailyUseUserKeyType type)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            try
            {
                return Ok(_service.CreateOneTimeAccess(key, type));
            }
            catch (OneTimeAccessException e)
            {
                return Content(HttpStatusCode.BadRequest, e.MessageKey);
            }
        }

        /// <summary>
        /// The login methods the accessories offer, each marked active when a key of its type exists.
        /// </summary>
        [HttpGet]
        public IHttpActionResult AuthenticationMethods()
        {
            return Ok(_service.GetAuthenticationMethods(Request.GetDeviceId(), null));
        }
    }
}
