/*
 * Accepts client-side log entries and event records from devices over HTTP. Post forwards
 * front-end log lines to the event source logger in batches. The Create actions fill in
 * server-known fields such as customer, device, user and id, then store the events through the
 * system or vending machine event service. Device ids come from the request first, otherwise from
 * the body or an empty string. User names come from the body first, otherwise from the current
 * principal.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    using System;
    using System.Diagnostics.Tracing;
    using System.Linq;
    using System.Threading;
    using System.Web.Http;

    using Application;
    using Application.Extensions;

    using Contracts.DailyUse.Services;

    using Domain.Model;

    using Events.Contracts;
    using Events.Contracts.DailyUse;
    using Events.Contracts.Services;

    using Security;

    using Logger = Application.FrontEndEventSource;

    /// <summary>
    /// Provides web endpoints for the operations logging
    /// </summary>
    [RoutePrefix("Logs")]
    public sealed class LogsController : ApiController
    {
        /// <summary>
        /// Used only to look up a device name for login events.
        /// </summary>
        private readonly IDeviceViewService         _deviceViewService;
        private readonly ISystemEventService        _systemEventService;
        private readonly IVendingMachineEventService _vendingEventService;

        public LogsController(IDeviceViewService deviceViewService
                             , ISystemEventService systemEventService
                             , IVendingMachineEventService vendingEventService)
        {
            _deviceViewService = deviceViewService;

            _systemEventService  = systemEventService;
            _vendingEventService = vendingEventService;
        }

        [HttpPost]
        [Route("")]
        [Route("Post")]
        public IHttpActionResult Post([FromBody] ClientLog[] clientLogs)
        {
            // Any exception is logged and swallowed, including the one OrderBy throws for a null
            // body. The client therefore always gets 204, and entries logged before a failure stay
            // logged.
            try
            {
                var customerId = Thread.CurrentPrincipal.GetCustomerId();
                var username   = Thread.CurrentPrincipal.GetUserName();
                var deviceId   = Request.GetDeviceId();

                // Sorting by Date first means batches and single errors reach the logger in time
                // order.
                clientLogs = clientLogs.OrderBy(x => x.Date).ToArray();

                var i = 0;

                while (i < clientLogs.Length)
                {
                    // A batch is the run of consecutive non-Error entries starting at position i,
                    // and it is empty exactly when entry i is an Error. Example: levels Info,
                    // Info, Error, Warning give a batch of two, then the Error alone, then a batch
                    // of one, ending at i = 4.
                    var logsBatch = clientLogs
                                                .Skip(i)
                                                .TakeWhile(x => x.Level != EventLevel.Error)
                                                .ToArray();

                    if (logsBatch.Length != 0)
                    {
                        Logger.Log.LoggedMessagesByFrontEnd(customerId, username, deviceId, logsBatch);

                        i += logsBatch.Length;
                    }
                    else
                    {
                        // Each Error entry is logged on its own, and incrementing i first makes
                        // the loop move past it.
                        if (i++ < clientLogs.Length)
                            Logger.Log.FrontEndError(customerId, deviceId, username, clientLogs[i - 1]);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log.Failure(e);
            }

            return StatusCode(System.Net.HttpStatusCode.NoContent);
        }

        [HttpPost]
        public IHttpActionResult CreateSystemEvent([FromBody] SystemEvent systemEvent)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // The server always replaces the id, customer, timestamp and type, so client values
            // for these fields are discarded.
            systemEvent.Id = Guid.NewGuid().ToString();

            systemEvent.CustomerId = Thread.CurrentPrincipal.GetCustomerId();

            // A device id in the request takes precedence over the one in the body.
            systemEvent.DeviceId = Request.GetDeviceId() ?? systemEvent.DeviceId;

            systemEvent.Username = systemEvent.Username ?? Thread.CurrentPrincipal.GetUserName();
            systemEvent.UserFullName = systemEvent.UserFullName ?? Thread.CurrentPrincipal.GetUserFullName();

            systemEvent.TimeStamp = DateTimeOffset.UtcNow;
            systemEvent.Type = EventType.System;

            _systemEventService.Insert(systemEvent);

            return Ok();
        }

        public IHttpActionResult CreateVendingMachineEvent([FromBody] VendingMachineEvent vendingEvent)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // Unlike system events, a client-supplied id is kept here and one is generated only
            // when it is missing. No timestamp or type is set.
            vendingEvent.Id = vendingEvent.Id ?? Guid.NewGuid().ToString();

            vendingEvent.CustomerId = Thread.CurrentPrincipal.GetCustomerId();

            vendingEvent.DeviceId = Request.GetDeviceId() ?? vendingEvent.DeviceId;

            vendingEvent.Username = vendingEvent.Username ?? Thread.CurrentPrincipal.GetUserName();
            vendingEvent.UserFullName = vendingEvent.UserFullName ?? Thread.CurrentPrincipal.GetUserFullName();

            _vendingEventService.Insert(vendingEvent);

            return Ok();
        }

        [HttpPost]
        public IHttpActionResult CreateLoginEvent([FromUri] bool isError,
                                                  [FromUri] string message,
                                                  [FromUri] string username = null,
                                                  [FromUri] string userFullName = null)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // Defaults to an empty string when the request carries no device id.
            var deviceId = Request.GetDeviceId() ?? String.Empty;

            // isError selects a warning-level event, otherwise an info-level one. Both use the
            // same category, the AccessControl and Authentication labels, and the query-string
            // values.
            var logEvent = isError
                           ? SystemEvent.CreateSystemWarningEvent(EventCategory.SFIUserLogin,
                                                                  "AccessControl",
                                                                  "Authentication",
                                                                  deviceId,
                                                                  message,
                                                                  username,
                                                                  userFullName)
                           : SystemEvent.CreateSystemInfoEvent(EventCategory.SFIUserLogin,
                                                               "AccessControl",
                                                               "Authentication",
                                                               deviceId,
                                                               message,
                                                               username,
                                                               userFullName);

            // The device name is looked up only when a device id is known. An unknown id leaves
            // the name null, and SingleOrDefault throws if two devices share the id.
            if (!String.IsNullOrEmpty(deviceId))
                logEvent.DeviceName = _deviceViewService.GetDevicesView().SingleOrDefault(x => x.Id == deviceId)?.Name;

            _systemEventService.Insert(logEvent);

            return Ok();
        }
    }
}
