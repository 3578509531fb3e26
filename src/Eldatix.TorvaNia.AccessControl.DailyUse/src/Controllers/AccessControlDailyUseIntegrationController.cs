/*
 * Exposes a POST endpoint that synchronizes trajectory users for a serial number read from the
 * query string. The work is handed to the injected synchronization service, and the endpoint
 * answers 204 with no body once that call completes.
 */
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Eldatix.TorvaNia.AccessControl.Contracts.Integration;

namespace Eldatix.TorvaNia.AccessControl.DailyUse.Controllers
{
    public sealed class AccessControlDailyUseIntegrationController : ApiController
    {
        private readonly ITrajectoryUserSynchronizationService _trajectoryUserSynchronizationService;

        public AccessControlDailyUseIntegrationController(ITrajectoryUserSynchronizationService trajectoryUserSynchronizationService)
        {
            _trajectoryUserSynchronizationService = trajectoryUserSynchronizationService;
        }

        [HttpPost]
        public async Task<IHttpActionResult> SynchronizeTrajectoryUsers([FromUri] string serialNumber)
        {
            // When binding left the model state invalid, the endpoint answers 400 with the model
            // state errors and never calls the service.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            await _trajectoryUserSynchronizationService.SynchronizeUsersAsync(serialNumber);
            return StatusCode(HttpStatusCode.NoContent);
        }
    }
}
