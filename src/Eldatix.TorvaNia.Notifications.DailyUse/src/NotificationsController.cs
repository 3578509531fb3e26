/*
 * Exposes HTTP POST endpoints that other services call to push events to clients of the SignalR
 * DailyUseNotificationHub, typed through IDailyUseNotificationHub. Each endpoint builds a lambda
 * that invokes one client method. It passes that lambda to a dispatcher that picks the audience:
 * every connection (NotifyAll), one customer's group (NotifyCustomer) or one user's connections
 * (NotifyUser). Task-returning endpoints first await IHubState.WaitForConnectionAsync before
 * broadcasting, while void endpoints dispatch at once. Dispatchers answer 400 with the ModelState
 * errors when binding failed and 204 otherwise. Most lambdas go through the Call overloads, which
 * write an event-source entry naming the hub method and its arguments before invoking it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Infrastructure;
using Eldatix.TorvaNia.Notifications.DailyUse.State;
using Eldatix.TorvaNia.Notifications.Parameters;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Security.Proxy;

namespace Eldatix.TorvaNia.Notifications.DailyUse
{
    /// <summary>
    /// Holds no per-call state of its own: everything shared across requests lives in the three
    /// injected services, and each endpoint only reads its bound body and the current thread
    /// principal.
    /// </summary>
    public sealed class NotificationsController : ApiController
    {
        /// <summary>
        /// Source of the hub context. Each dispatcher asks it afresh for the
        /// DailyUseNotificationHub context instead of caching one in a field.
        /// </summary>
        private readonly IConnectionManager _connectionManager;
        /// <summary>
        /// Awaited only by the waiting helpers before they dispatch. Its WaitForConnectionAsync
        /// receives the calling endpoint's name, the hub name, an optional customer id and a token.
        /// </summary>
        private readonly IHubState _hubState;
        /// <summary>
        /// Written only by NotifyUpdateStarted, which stores the UTC time taken right after that
        /// broadcast.
        /// </summary>
        private readonly LastSentNotificationsService _lastSentNotificationsService;

        public NotificationsController(IConnectionManager connectionManager, IHubState hubState, LastSentNotificationsService lastSentNotificationsService)
        {
            _connectionManager = connectionManager;
            _hubState = hubState;
            _lastSentNotificationsService = lastSentNotificationsService;
        }

        /// <summary>
        /// Void endpoints broadcast immediately without waiting for a connection. The
        /// IHttpActionResult from NotifyAll is dropped, but Web API answers a void action with 204
        /// anyway, and the 400 path still works because NotifyAll throws HttpResponseException.
        /// </summary>
        [HttpPost]
        public void NotifyScannedText([FromBody]TextParameter text)
        {
            NotifyAll(hub => Call(hub.scannedText, text.Message));
        }

        /// <summary>
        /// The projection to LocationId and the ToArray call run inside the lambda. They therefore
        /// happen only after the wait and the model-state check, and the resulting array is the
        /// single argument clients receive.
        /// </summary>
        [HttpPost]
        public Task NotifySelectedLocations([FromBody]IEnumerable<LocationParameter> locations, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.selectedLocations, locations.Select(x => x.LocationId).ToArray()), cancellationToken);
        }
        
        [HttpPost]
        public Task NotifySelectedModule([FromBody]ModuleParameter module, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.selectedModule, module.ModuleId), cancellationToken);
        }

        [HttpPost]
        public void NotifyCardData([FromBody]TextParameter text)
        {
            NotifyAll(hub => Call(hub.cardData, text.Message));
        }

        [HttpPost]
        public void NotifyCogesData([FromBody]TextParameter text)
        {
            NotifyAll(hub => Call(hub.cogesData, text.Message));
        }

        [HttpPost]
        public void NotifyFingerprintData([FromBody]TextParameter text)
        {
            NotifyAll(hub => Call(hub.fingerprintData, text.Message));
        }

        [HttpPost]
        public void NotifyFingerprintReadFailed([FromBody]EmptyParameter empty)
        {
            NotifyAll(hub => Call(hub.fingerprintReadFailed));
        }

        [HttpPost]
        public void NotifyFingerprintReadSuccess([FromBody]EmptyParameter empty)
        {
            NotifyAll(hub => Call(hub.fingerprintReadSuccess));
        }
        
        [HttpPost]
        public void NotifyCogesRemoved([FromBody]EmptyParameter empty)
        {
            NotifyAll(hub => Call(hub.cogesRemoved));
        }

        /// <summary>
        /// Bypasses Call because the log entry is written by hand. It records the customer id,
        /// method name and hub name, with only the user name as parameter text, so Message is sent
        /// to clients but not written to the event log.
        /// </summary>
        [HttpPost]
        public void NotifyExternalAuthentication([FromBody]UserTextParameter userPassword)
        {
            NotifyAll(hub =>
            {
                NotificationEventSource.Log.MethodCalledOnSignalRHub(Thread.CurrentPrincipal.GetCustomerId(),
                    nameof(IDailyUseNotificationHub.externalAuthentication), nameof(DailyUseNotificationHub), userPassword.UserName);

                hub.externalAuthentication(userPassword.UserName, userPassword.Message);
            });
        }

        [HttpPost]
        public void NotifyExternalAuthenticationFailed([FromBody]TextParameter message)
        {
            NotifyAll(hub => Call(hub.externalAuthenticationFailed, message.Message));
        }

        [HttpPost]
        public void NotifyUpdateAvailable([FromBody]EmptyParameter empty)
        {
            NotifyAll(hub => Call(hub.updateAvailable));
        }

        [HttpPost]
        public void NotifyUpdateNotAvailable([FromBody]EmptyParameter empty)
        {
            NotifyAll(hub => Call(hub.updateNotAvailable));
        }

        /// <summary>
        /// SetLastSent runs only after the broadcast returns. If NotifyAll throws for invalid model
        /// state, the stored time is left unchanged.
        /// </summary>
        [HttpPost]
        public void NotifyUpdateStarted([FromBody]EmptyParameter empty)
        {
            NotifyAll(hub => Call(hub.updateStarted));

            _lastSentNotificationsService.SetLastSent(DateTime.UtcNow);
        }

        /// <summary>
        /// The Task&lt;IHttpActionResult&gt; from WaitAndNotifyAllAsync is returned as a plain
        /// Task. Web API therefore ignores the result object and answers 204 once the task
        /// completes, or reports the exception if it faults.
        /// </summary>
        [HttpPost]
        public Task NotifyDispenseStarted([FromBody]EmptyParameter empty, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.dispenseStarted), cancellationToken);
        }

        /// <summary>
        /// ItemId, LocationId, LocationRule and Count go to the four-argument Call. The completed,
        /// cancelled, failed and missing-position endpoints below send the same four fields to
        /// their own hub methods.
        /// </summary>
        [HttpPost]
        public Task NotifyItemDispenseInProgress([FromBody]ItemLocationParameter itemLocation, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.itemDispenseInProgress, itemLocation.ItemId, itemLocation.LocationId, itemLocation.LocationRule, itemLocation.Count), cancellationToken);
        }

        [HttpPost]
        public Task NotifyItemDispenseCompleted([FromBody]ItemLocationParameter itemLocation, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.itemDispenseCompleted, itemLocation.ItemId, itemLocation.LocationId, itemLocation.LocationRule, itemLocation.Count), cancellationToken);
        }

        [HttpPost]
        public Task NotifyItemDispenseCancelled([FromBody]ItemLocationParameter itemLocation, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.itemDispenseCancelled, itemLocation.ItemId, itemLocation.LocationId, itemLocation.LocationRule, itemLocation.Count), cancellationToken);
        }

        [HttpPost]
        public Task NotifyItemDispenseFailed([FromBody]ItemLocationParameter itemLocation, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.itemDispenseFailed, itemLocation.ItemId, itemLocation.LocationId, itemLocation.LocationRule, itemLocation.Count), cancellationToken);
        }

        [HttpPost]
        public Task NotifyItemDispenseFailedMissingPosition([FromBody]ItemLocationParameter itemLocation, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.itemDispenseFailedMissingPosition, itemLocation.ItemId, itemLocation.LocationId, itemLocation.LocationRule, itemLocation.Count), cancellationToken);
        }

        [HttpPost]
        public Task NotifyDispensingAreaOpened([FromBody]EmptyParameter empty, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.dispensingAreaOpened), cancellationToken);
        }

        [HttpPost]
        public Task NotifyDispenseFinished([FromBody]DataContextParameter dataContext, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.dispenseFinished, dataContext.DataContext), cancellationToken);
        }

        /// <summary>
        /// Lock, unlock and open events send three fields through the three-argument Call.
        /// NotifyLocationClosed differs by adding DataContext as a fourth argument.
        /// </summary>
        [HttpPost]
        public Task NotifyLocationUnlocked([FromBody]ItemLocationParameter itemLocation, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.locationUnlocked, itemLocation.ItemId, itemLocation.LocationId, itemLocation.LocationRule), cancellationToken);
        }

        [HttpPost]
        public Task NotifyLocationLocked([FromBody]ItemLocationParameter itemLocation, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.locationLocked, itemLocation.ItemId, itemLocation.LocationId, itemLocation.LocationRule), cancellationToken);
        }

        [HttpPost]
        public Task NotifyLocationClosed([FromBody]ItemLocationParameter itemLocation, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.locationClosed, itemLocation.ItemId, itemLocation.LocationId, itemLocation.LocationRule, itemLocation.DataContext), cancellationToken);
        }

        [HttpPost]
        public Task NotifyLocationOpened([FromBody]ItemLocationParameter itemLocation, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.locationOpened, itemLocation.ItemId, itemLocation.LocationId, itemLocation.LocationRule), cancellationToken);
        }

        [HttpPost]
        public Task NotifyLocationCode([FromBody]LocationCodeParameter locationCode, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.locationCode, locationCode.ItemId, locationCode.LocationId, locationCode.LocationRule, locationCode.Code), cancellationToken);
        }

        /// <summary>
        /// Binds a full ItemLocationParameter but forwards only ItemId and LocationId to clients.
        /// </summary>
        [HttpPost]
        public Task NotifyFetchInProgress([FromBody]ItemLocationParameter location, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.fetchInProgress, location.ItemId, location.LocationId), cancellationToken);
        }

        [HttpPost]
        public Task NotifyFinishStarted([FromBody]StorageDeviceParameter storageDevice, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.finishStarted, storageDevice.StorageDeviceId), cancellationToken);
        }

        [HttpPost]
        public Task NotifyFinishCompleted([FromBody]StorageDeviceParameter storageDevice, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.finishCompleted, storageDevice.StorageDeviceId), cancellationToken);
        }

        [HttpPost]
        public Task NotifyVendingMachineActionCanceled([FromBody]EmptyParameter empty, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.vendingMachineActionCanceled), cancellationToken);
        }

        /// <summary>
        /// Message and Data reach the hub as two arguments, and both appear joined in the log text.
        /// </summary>
        [HttpPost]
        public Task NotifyVendingMachineError([FromBody]MachineErrorParameter error, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.vendingMachineError, error.Message, error.Data), cancellationToken);
        }

        [HttpPost]
        public Task NotifyRescanConfigurationFinished([FromBody]StorageDeviceTextParameter text, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.rescanConfigurationFinished, text.Message, text.StorageDeviceId), cancellationToken);
        }

        [HttpPost]
        public Task NotifyTakePressed([FromBody]LocationParameter location, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.takePressed, location.LocationId), cancellationToken);
        }

        [HttpPost]
        public Task NotifyReturnPressed([FromBody]LocationParameter location, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.returnPressed, location.LocationId), cancellationToken);
        }

        /// <summary>
        /// Device endpoints do not wait for a connection. They address the group of the customer
        /// named in the request body, not the caller's own customer.
        /// </summary>
        [HttpPost]
        public void NotifyDeviceStructureChanged([FromBody]DeviceParameter device)
        {
            NotifyCustomer(hub => Call(hub.deviceStructureChanged, device.DeviceId), device.CustomerId);
        }

        /// <summary>
        /// Date is nullable, so reading .Value throws InvalidOperationException when the body
        /// carries no date. That happens inside the lambda, after the model-state check has passed.
        /// </summary>
        [HttpPost]
        public void NotifySynchronizationFinished([FromBody]DeviceParameter device)
        {
            NotifyCustomer(hub => Call(hub.synchronizationFinished, device.DeviceId, device.Date.Value), device.CustomerId);
        }

        [HttpPost]
        public void NotifySynchronizationFailed([FromBody]DeviceParameter device)
        {
            NotifyCustomer(hub => Call(hub.synchronizationFailed, device.DeviceId), device.CustomerId);
        }

        [HttpPost]
        public void NotifyDeviceLocked([FromBody]DeviceParameter device)
        {
            NotifyCustomer(hub => Call(hub.deviceLocked, device.DeviceId), device.CustomerId);
        }

        [HttpPost]
        public void NotifyNotifyDeviceLocked([FromBody]DeviceParameter device)
        {
            NotifyCustomer(hub => Call(hub.notifyDeviceLocked, device.DeviceId), device.CustomerId);
        }

        [HttpPost]
        public void NotifyDeviceUnlocked([FromBody]DeviceParameter device)
        {
            NotifyCustomer(hub => Call(hub.deviceUnlocked, device.DeviceId), device.CustomerId);
        }

        [HttpPost]
        public void NotifyDeviceDeleted([FromBody]DeviceParameter device)
        {
            NotifyCustomer(hub => Call(hub.deviceDeleted, device.DeviceId), device.CustomerId);
        }

        /// <summary>
        /// The customer id from the body serves both as the payload and as the group selector.
        /// </summary>
        [HttpPost]
        public void NotifyDemoToLiveTransitionStarted([FromBody]UserCustomerParameter parameter)
        {
            NotifyCustomer(hub => Call(hub.demoToLiveTransitionStarted, parameter.CustomerId), parameter.CustomerId);
        }

        /// <summary>
        /// Door and rolo events carry no payload: the EmptyParameter body is bound but never read,
        /// and the connection wait still happens before the broadcast.
        /// </summary>
        [HttpPost]
        public Task NotifyDoorOpened([FromBody]EmptyParameter empty, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.doorOpened), cancellationToken);
        }

        [HttpPost]
        public Task NotifyDoorClosed([FromBody]EmptyParameter empty, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.doorClosed), cancellationToken);
        }

        [HttpPost]
        public Task NotifyRoloOpened([FromBody]EmptyParameter empty, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.roloOpened), cancellationToken);
        }

        [HttpPost]
        public Task NotifyRoloClosed([FromBody]EmptyParameter empty, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.roloClosed), cancellationToken);
        }

        [HttpPost]
        public Task NotifyModuleShown([FromBody]TransactionIdParameter transaction, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.moduleShown, transaction.TransactionId), cancellationToken);
        }

        [HttpPost]
        public Task NotifyCustomVendingMessage([FromBody]CustomMessageParameter message, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WaitAndNotifyAllAsync(hub => Call(hub.customVendingMessage, message.Tokens, message.MessageType, message.Severity, message.Data), cancellationToken);
        }

        /// <summary>
        /// Unlike the device endpoints, the target group comes from the calling principal's
        /// customer id, so this endpoint reaches only the caller's own customer group.
        /// </summary>
        [HttpPost]
        public void NotifyStockLocationStatusChanged([FromBody]LocationStatusParameter location)
        {
            NotifyCustomer(hub => Call(hub.stockLocationStatusChanged, location.LocationId, location.Status), Thread.CurrentPrincipal.GetCustomerId());
        }

        [HttpPost]
        public void NotifyItemLocationAssignmentQuantityChanged([FromBody]ItemLocationQuantityParameter parameter)
        {
            NotifyCustomer(hub => Call(hub.itemLocationAssignmentQuantityChanged, parameter.ItemId, parameter.LocationId, parameter.LocationRule, parameter.Quantity), Thread.CurrentPrincipal.GetCustomerId());
        }

        /// <summary>
        /// GetCustomerId is read twice, once for the payload and once for the group. Both reads
        /// come from the same thread principal, so the id sent matches the group chosen.
        /// </summary>
        [HttpPost]
        public void NotifyUserInvalidated([FromBody]UserEmptyParameter parameter)
        {
            NotifyCustomer(hub => Call(hub.userInvalidated, Thread.CurrentPrincipal.GetCustomerId(), parameter.UserName), Thread.CurrentPrincipal.GetCustomerId());
        }

        /// <summary>
        /// Sent to a single user rather than a group, and without a Call log entry. Data is cast to
        /// string, which throws InvalidCastException for any other non-null type, while a null Data
        /// passes through as null.
        /// </summary>
        [HttpPost]
        public void NotifyEmailSendFailed([FromBody]UserObjectMessageParameter param)
        {
            NotifyUser(hub => hub.emailSendFailed((string) param.Data, param.Message), param.UserName);
        }

        /// <summary>
        /// CallerMemberName fills callerMethod with the endpoint's name, for example
        /// NotifyDoorOpened, and that name is passed to the wait along with the hub name. When the
        /// endpoint received the default token, which can never be cancelled, a new source that
        /// cancels after HttpClientProxyFactory.DefaultTimeout is used instead, so the wait has an
        /// upper bound. If the awaited task faults or is cancelled, the exception propagates and
        /// NotifyAll is never reached. Note that model state is checked only after the wait.
        /// </summary>
        private async Task<IHttpActionResult> WaitAndNotifyAllAsync(Action<IDailyUseNotificationHub> hubAction, CancellationToken cancellationToken, [CallerMemberName]string callerMethod = "")
        {
            await _hubState.WaitForConnectionAsync(callerMethod, nameof(DailyUseNotificationHub), cancellationToken == default(CancellationToken) ? new CancellationTokenSource(HttpClientProxyFactory.DefaultTimeout).Token : cancellationToken);

            return NotifyAll(hubAction);
        }

        /// <summary>
        /// The model-state check comes first, so a rejected request causes no client call, no log
        /// entry and no property access on the body. The 400 response carries the ModelState
        /// errors.
        /// </summary>
        private IHttpActionResult NotifyAll(Action<IDailyUseNotificationHub> hubAction)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ModelState));
            }

            IHubContext<IDailyUseNotificationHub> hubContext = _connectionManager.GetHubContext<DailyUseNotificationHub, IDailyUseNotificationHub>();

            // Clients.All is typed as IDailyUseNotificationHub, so each hub.x(...) call inside the
            // lambda becomes a client invocation on every connection of this hub.
            hubAction.Invoke(hubContext.Clients.All);

            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Mirrors WaitAndNotifyAllAsync but uses the WaitForConnectionAsync overload that also
        /// takes customerId, then dispatches to that customer's group. It applies the same
        /// default-token timeout substitution.
        /// </summary>
        private async Task<IHttpActionResult> WaitAndNotifyCustomerAsync(Action<IDailyUseNotificationHub> hubAction, int customerId, CancellationToken cancellationToken, [CallerMemberName]string callerMethod = "")
        {
            await _hubState.WaitForConnectionAsync(customerId, callerMethod, nameof(DailyUseNotificationHub), cancellationToken == default(CancellationToken) ? new CancellationTokenSource(HttpClientProxyFactory.DefaultTimeout).Token : cancellationToken);

            return NotifyCustomer(hubAction, customerId);
        }

        /// <summary>
        /// Performs the same model-state check and returns the same response as NotifyAll. The
        /// audience is the group whose name GetGroupName derives from customerId, and connections
        /// outside that group receive nothing.
        /// </summary>
        private IHttpActionResult NotifyCustomer(Action<IDailyUseNotificationHub> hubAction, int customerId)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ModelState));
            }

            IHubContext<IDailyUseNotificationHub> hubContext = _connectionManager.GetHubContext<DailyUseNotificationHub, IDailyUseNotificationHub>();

            hubAction.Invoke(hubContext.Clients.Group(customerId.GetGroupName()));

            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Targets the connections SignalR associates with the completed user name.
        /// CompleteUserName runs after the model-state check, so a null userName fails there with
        /// NullReferenceException from Contains.
        /// </summary>
        private IHttpActionResult NotifyUser(Action<IDailyUseNotificationHub> hubAction, string userName)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ModelState));
            }

            IHubContext<IDailyUseNotificationHub> hubContext = _connectionManager.GetHubContext<DailyUseNotificationHub, IDailyUseNotificationHub>();

            hubAction.Invoke(hubContext.Clients.User(CompleteUserName(userName)));

            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Endpoints pass method groups such as hub.updateAvailable, so the delegate's Method.Name
        /// supplies the hub method name for the log. The log entry is written before the invocation
        /// and appears even if the call then throws. The parameter text is null for parameterless
        /// methods.
        /// </summary>
        private void Call(Action hubAction)
        {
            NotificationEventSource.Log.MethodCalledOnSignalRHub(Thread.CurrentPrincipal.GetCustomerId(),
                hubAction.Method.Name, nameof(DailyUseNotificationHub), null);

            hubAction();
        }

        /// <summary>
        /// param?.ToString() logs null for a null argument instead of throwing. For a ModuleId of
        /// 12, for example, the logged text is "12".
        /// </summary>
        private void Call<T>(Action<T> hubAction, T param)
        {
            NotificationEventSource.Log.MethodCalledOnSignalRHub(Thread.CurrentPrincipal.GetCustomerId(),
                hubAction.Method.Name, nameof(DailyUseNotificationHub), param?.ToString());

            hubAction(param);
        }

        /// <summary>
        /// Arguments are joined with " | ", and string.Join writes null elements as empty text. A
        /// DeviceId of 7 with a null second value therefore logs as "7 | ".
        /// </summary>
        private void Call<T1, T2>(Action<T1, T2> hubAction, T1 param1, T2 param2)
        {
            NotificationEventSource.Log.MethodCalledOnSignalRHub(Thread.CurrentPrincipal.GetCustomerId(),
                hubAction.Method.Name, nameof(DailyUseNotificationHub),
                string.Join(" | ", new[] { param1?.ToString(), param2?.ToString() }));

            hubAction(param1, param2);
        }

        /// <summary>
        /// Used by the location lock, unlock and open endpoints with ItemId, LocationId and
        /// LocationRule. As in the other overloads, logging happens before the hub call.
        /// </summary>
        private void Call<T1, T2, T3>(Action<T1, T2, T3> hubAction, T1 param1, T2 param2, T3 param3)
        {
            NotificationEventSource.Log.MethodCalledOnSignalRHub(Thread.CurrentPrincipal.GetCustomerId(),
                hubAction.Method.Name, nameof(DailyUseNotificationHub),
                string.Join(" | ", new[] { param1?.ToString(), param2?.ToString() }));

            hubAction(param1, param2, param3);
        }

        /// <summary>
        /// Used by the item-dispense endpoints, NotifyLocationClosed, NotifyLocationCode and
        /// NotifyCustomVendingMessage. The four arguments reach the hub in the order given.
        /// </summary>
        private void Call<T1, T2, T3, T4>(Action<T1, T2, T3, T4> hubAction, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            NotificationEventSource.Log.MethodCalledOnSignalRHub(Thread.CurrentPrincipal.GetCustomerId(),
                hubAction.Method.Name, nameof(DailyUseNotificationHub),
                string.Join(" | ", new[] { param1?.ToString(), param2?.ToString() }));

            hubAction(param1, param2, param3, param4);
        }
        
        /// <summary>
        /// A name that already contains a backslash is taken as qualified and returned unchanged.
        /// Otherwise the calling principal's customer short name is prefixed: with short name
        /// north, operator1 becomes north\operator1. If the short name is null, empty or
        /// whitespace, the name is returned as given.
        /// </summary>
        private string CompleteUserName(string userName)
        {
            if (!userName.Contains("\\"))
            {
                var shortName = Thread.CurrentPrincipal.GetCustomerShortName();
                userName = string.IsNullOrWhiteSpace(shortName) ? userName : $"{shortName}\\{userName}";
            }

            return userName;
        }
    }
}
