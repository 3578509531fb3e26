/*
 * Receives integration calls that synchronize a storage device's access and location assignments,
 * and calls that consume vending transactions and quantity notifications. Every action first
 * checks model binding. It then hands the bound value to one of three injected services and
 * answers 204 No Content with an empty body. Exceptions thrown by the services are not caught
 * here. Only ConsumeTransaction touches identity: when the transaction carries user info, it
 * replaces the thread's principal before the consumption service runs, so that call executes as
 * that user.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Web.Http;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Integration;
using Eldatix.TorvaNia.Stock.Contracts.Integration;
using Eldatix.TorvaNia.Stock.Integration;
using System.Security.Claims;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public sealed class StockDailyUseIntegrationController : ApiController
    {
        private readonly ITrajectoryDeviceAccessService _trajectoryDeviceAccessSynchronizationService;
        private readonly ITrajectoryLocationAssignmentSynchronizationService _trajectoryLocationAssignmentSynchronizationService;
        /// <summary>
        /// Shared by the three Consume actions. The vending and quantity-changed calls are
        /// synchronous, and the low-quantity call is awaited.
        /// </summary>
        private readonly ITrajectoryConsumptionService _trajectoryTransactionService;

        public StockDailyUseIntegrationController(
            ITrajectoryDeviceAccessService trajectoryDeviceAccessSynchronizationService,
            ITrajectoryLocationAssignmentSynchronizationService trajectoryLocationAssignmentSynchronizationService,
            ITrajectoryConsumptionService trajectoryTransactionService)
        {
            _trajectoryDeviceAccessSynchronizationService = trajectoryDeviceAccessSynchronizationService;
            _trajectoryLocationAssignmentSynchronizationService = trajectoryLocationAssignmentSynchronizationService;
            _trajectoryTransactionService = trajectoryTransactionService;
        }

        [HttpPost]
        public async Task<IHttpActionResult> SynchronizeDeviceAccess([FromUri] string storageDeviceId)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // ConfigureAwait(false) lets the rest of the method run without the request's
            // synchronization context. Nothing after the await needs that context, because only a
            // status result is built.
            await _trajectoryDeviceAccessSynchronizationService.SynchronizeDeviceAccessAsync(storageDeviceId).ConfigureAwait(false);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public async Task<IHttpActionResult> SynchronizeDeviceAssignments([FromUri] string storageDeviceId)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            await _trajectoryLocationAssignmentSynchronizationService.SynchronizeStorageDeviceAssignmentsAsync(storageDeviceId).ConfigureAwait(false);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public IHttpActionResult ConsumeTransaction([FromBody] StockTrajectoryTransaction transaction)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Without user info, the principal set by bearer-token authentication stays in place
            // for the consumption call.
            if (transaction.UserInfo != null)
            {
                // Must run before ConsumeVendingTransaction. That call runs synchronously on this
                // thread, so code inside it that reads Thread.CurrentPrincipal sees the replaced
                // principal.
                SetupPrincipalFromUserInfo(transaction.UserInfo);
            }

            _trajectoryTransactionService.ConsumeVendingTransaction(transaction);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]

        public IHttpActionResult ConsumeQuantityChanged([FromBody] TrajectoryQuantityChangedNotification notification)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            _trajectoryTransactionService.ConsumeQuantityChangedNotification(notification);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [HttpPost]
        public async Task<IHttpActionResult> ConsumeLowQuantity([FromBody] TrajectoryLowQuantityNotification notification)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            await _trajectoryTransactionService.ConsumeLowQuantityNotificationAsync(notification).ConfigureAwait(false);
            return StatusCode(HttpStatusCode.NoContent);
        }

        private void SetupPrincipalFromUserInfo(UserInfo userInfo)
        {
            var claims = (Thread.CurrentPrincipal as ClaimsPrincipal).Claims;
            // TrimStart drops the leading space when there is no first name: FirstName null and
            // LastName "Doe" give " Doe", which is stored as "Doe".
            var userClaims = new[]
            {
                new Claim(ClaimTypes.Name, userInfo.UserName),
                new Claim("full_name", $"{userInfo.FirstName} {userInfo.LastName}".TrimStart(' ')),
                new Claim(ClaimTypes.Role, userInfo.Role)
            };
            // Drops every existing claim whose type matches one of the three new ones, so the
            // token's name, full_name and role claims are replaced rather than duplicated. All
            // other token claims are kept. The query is lazy and is enumerated only when the
            // identity is built on the next line.
            claims = claims.Where(x => !userClaims.Any(y => y.Type == x.Type));
            // The new identity uses the default name and role claim types, ClaimTypes.Name and
            // ClaimTypes.Role. Identity.Name and IsInRole therefore answer from the user-info
            // claims just added.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(claims.Concat(userClaims)));
        }
    }
}
