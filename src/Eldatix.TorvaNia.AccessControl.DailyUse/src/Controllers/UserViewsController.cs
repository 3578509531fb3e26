using System.Linq;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.AccessControl.Contracts.DailyUse;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Controllers
{
    /// <summary>
    /// OData endpoint of the daily-use users: the set, PATCH of one user and the collection actions
    /// SendLockedEmail, ResetPassword and ChangePassword of the model.
    /// </summary>
    public class UserViewsController : ReadOnlyEntityController<UserView>
    {
        private readonly IDailyUseUserService _userService;
        private readonly IDailyUseUserValidationService _userValidationService;

        public UserViewsController
        (
            IDailyUseUserService userService,
            IDailyUseUserValidationService userValidationService) : base(
            userService,
            userValidationService,
            "Get")
        {
            _userService = userService;
            _userValidationService = userValidationService;
        }

        /// <summary>
        /// Lays the sent properties over the stored user (404 when there is none) and saves it.
        /// </summary>
        [HttpPatch]
        public IHttpActionResult Patch([FromODataUri] string key, Delta<UserView> delta)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var user = GetEntity(key);
            delta.Patch(user);

            return RetryOperation(() => _userService.Patch(user)) ? StatusCode(HttpStatusCode.NoContent) : (IHttpActionResult)NotFound();
        }

        [HttpPost]
        public IHttpActionResult SendLockedEmail(ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var userName = (string)parameters["userName"];
            var user = Service.Get().SingleOrDefault(x => x.Name == userName);
            if (user == null)
            {
                return NotFound();
            }

            _userService.SendIsLockedNotificationEmail(user);
            return Ok();
        }

        [HttpPost]
        public IHttpActionResult ResetPassword(ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var userName = (string)parameters["userName"];
            var validationResult = _userValidationService.OnPasswordResetValidate(userName, (string)parameters["userEmail"]);
            if (validationResult.IsCritical)
            {
                return BadRequest(validationResult);
            }

            return _userService.ResetPassword(userName) ? Ok() : (IHttpActionResult)NotFound();
        }

        [HttpPost]
        public IHttpActionResult ChangePassword(ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var userId = (string)parameters["userId"];
            var userPassword = (string)parameters["userPassword"];
            var validationResult = _userValidationService.OnPasswordChangeValidate(userId, userPassword);
            if (validationResult.IsCritical)
            {
                return BadRequest(validationResult);
            }

            return _userService.ChangePassword(userId, userPassword) ? Ok() : (IHttpActionResult)NotFound();
        }
    }
}
