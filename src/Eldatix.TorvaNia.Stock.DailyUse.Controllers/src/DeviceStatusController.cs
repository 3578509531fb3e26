/*
 * Serves two device checks. The first is an anonymous on-premise verification that returns the
 * stored synchronization result for a customer and device. The second reports, through the status
 * code alone, whether any device synchronized after the local database file was created.
 */
using Eldatix.TorvaNia.Configuration;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Http;
using Eldatix.TorvaNia.Stock.DailyUse.Synchronization;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Synchronization;

    public sealed class DeviceStatusController : ApiController
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDeviceVerificationService _deviceVerificationService;

        public DeviceStatusController(
            IDeviceRepository deviceRepository,
            IDeviceVerificationService deviceVerificationService)
        {
            _deviceRepository = deviceRepository;
            _deviceVerificationService = deviceVerificationService;
        }

        /// <summary>
        /// Endpoint for On-premise installer verification.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public IHttpActionResult Get(int customerId, string deviceId)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Verification is only offered on on-premise installations; any other installation
            // gets 400 with this message.
            if (!ConnectivitySettings.Instance.IsOnPremise)
            {
                return BadRequest("Method can be used only for on-premise installations.");
            }

            // When no result is recorded, the caller still gets 200 with a success result carrying
            // a NotSynchronized message, so a missing result is not treated as an error.
            if (!_deviceVerificationService.TryGetSynchronizationResult(customerId, deviceId,
                    out var synchronizationResult))
            {
                synchronizationResult = DeviceSynchronizationResult.CreateSuccess(
                    new DeviceVerificationResponseMessage("NotSynchronized"));
            }

            return Ok(synchronizationResult);
        }

        /// <summary>
        /// Checks if there's newly synchronized devices since last sync.
        /// </summary>
        [HttpGet]
        public IHttpActionResult HasSynchronizedDevice()
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Without a database path the cutoff stays at the minimum value, so any device with a
            // later LastSynchronizedOn counts as newly synchronized.
            var lastSyncDateTime = DateTimeOffset.MinValue;
            var dbPath = ConnectivitySettings.Instance.GetDatabasePath();
            if (!string.IsNullOrEmpty(dbPath))
            {
                // The creation time of the database file, in UTC, stands in as the time of the
                // last sync.
                lastSyncDateTime = File.GetCreationTimeUtc(dbPath);
            }

            // 204 No Content means at least one device synchronized after the cutoff, and 404
            // means none did; neither response has a body.
            return _deviceRepository.Get().Any(
                x => x.DeviceInformation.LastSynchronizedOn > lastSyncDateTime)
                ? (IHttpActionResult)StatusCode(HttpStatusCode.NoContent)
                : NotFound();
        }
    }
}
