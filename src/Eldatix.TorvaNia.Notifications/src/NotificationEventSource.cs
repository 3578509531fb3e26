/*
 * Defines the one event source for the notifications module. It writes typed events about device
 * and user hub connections, service bus queue state, SFI hub traffic, health checks and failures.
 * Callers reach it only through Log, a lazily created instance whose constructor also registers it
 * with LogListener. Each [Event] method passes its own ID and its arguments, in declared order, to
 * WriteEvent, and the Message template picks those arguments by position. [NonEvent] overloads
 * take richer types such as Exception, DateTime or object arrays, reduce them to strings, and then
 * call the matching event method.
 */
using Eldatix.TorvaNia.Domain.Services.EventSource;
using static TorvaNia.Infrastructure.Logging.StorageEventListener;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Notifications
{
	public class NotificationEventSource: EventSource, IFailureEventSource, ISignalrHubEventSource
	{
		/// <summary>
		/// The constructor is private, so Log is the only way to get an instance. The name given to
		/// the base is the provider name that event listeners subscribe to. Because _instance
		/// builds the object once, RegisterEvents runs once for this source.
		/// </summary>
		private NotificationEventSource()
			: base("TorvaNia-Notification-Events")
		{
			LogListener.RegisterEvents(this);
		}

		/// <summary>
		/// Overrides Dispose with an empty body and does not call the base, so disposing runs no
		/// cleanup in this class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// The first read runs the private constructor, and later reads return the same object.
		/// _instance is declared at the end, but as a static initializer it is set before any
		/// static member is used.
		/// </summary>
		public static NotificationEventSource Log => _instance.Value;

		/// <summary>
		/// Uses ID 32001, outside the 1 to 64 sequence of the other events. As with every event
		/// here, the attribute ID must equal the ID passed to WriteEvent, or the event is written
		/// under the wrong definition.
		/// </summary>
		[Event(32001, Message = "{0}", Level = EventLevel.Warning)]
		public void ConcurrencyConflict(string message)
		{
			WriteEvent(32001, message);
		}

		[Event(1, Message = "Confirmation of device id={0} lock status failed with exception {1}.",
			Level = EventLevel.Warning)]
		public void ConfirmationOfDeviceLockStatusFailed(string deviceId, string message)
		{
			WriteEvent(1, deviceId, message);
		}

		/// <summary>
		/// Converts the exception with ToString, so the logged text holds type, message and stack
		/// trace. A null exception logs a null message through event 1.
		/// </summary>
		[NonEvent]
		public void ConfirmationOfDeviceLockStatusFailed(string deviceId, Exception exception)
		{
			ConfirmationOfDeviceLockStatusFailed(deviceId, exception?.ToString());
		}

		/// <summary>
		/// The template prints customerId ({1}) before deviceId ({0}) because placeholders follow
		/// parameter position, not display order.
		/// </summary>
		[Event(2, Message = "{1}: Forced synchronization of device id={0} finished (user name: {2}).",
			Level = EventLevel.Verbose)]
		public void ForcedSynchronizationOfDeviceFinished(string deviceId, int customerId, string userName)
		{
			WriteEvent(2, deviceId, customerId, userName);
		}

		[Event(3, Message = "Notify card data event was detected (card data: {0} ...).", Level = EventLevel.Informational)]
		public void DetectedNotifyCardData(string cardData)
		{
			WriteEvent(3, cardData);
		}

		#region SignalR Events

		/// <summary>
		/// Events 4 to 6 share the (key, id, allConnections) shape. allConnections arrives as one
		/// string already formatted by the caller, and it is logged as given.
		/// </summary>
		[Event(4, Message = "Device '{0}' has been connected to the notification hub (connection id = {1}, all connections: {2}).", Level = EventLevel.Verbose)]
		public void DeviceConnectedToTheNotificationHub(string key, string id, string allConnections)
		{
			WriteEvent(4, key, id, allConnections);
		}

		[Event(5, Message = "Device '{0}' has been disconnected from the notification hub (connection id = {1}, all connections: {2}).", Level = EventLevel.Verbose)]
		public void DeviceDisconnectedToTheNotificationHub(string key, string id, string allConnections)
		{
			WriteEvent(5, key, id, allConnections);
		}

		[Event(6, Message = "Device '{0}' has been reconnected to the notification hub (connection id = {1}, all connections: {2}).", Level = EventLevel.Verbose)]
		public void DeviceReconnectedToTheNotificationsHub(string key, string id, string allConnections)
		{
			WriteEvent(6, key, id, allConnections);
		}

		[Event(7, Message = "Synchronization of the device '{0}' has been requested from user '{1}'.", Level = EventLevel.Verbose)]
		public void DeviceSynchronizationHasBeenRequested(string key, string username)
		{
			WriteEvent(7, key, username);
		}

		[Event(8, Message = "Device '{0}' has been notified about upcomming lock by user '{1}'.", Level = EventLevel.Verbose)]
		public void DeviceLockNotified(string key, string username)
		{
			WriteEvent(8, key, username);
		}

		[Event(9, Message = "{0}", Level = EventLevel.Verbose)]
		public void Failure(string message)
		{
			WriteEvent(9, message);
		}

		/// <summary>
		/// Has no payload, so WriteEvent gets the ID alone and the message is fixed text.
		/// </summary>
		[Event(10, Message = "Notifications worker is connecting to service bus synchronization queue...",
			Level = EventLevel.Verbose)]
		public void ConnectingToServiceBusSynchronizationQueue()
		{
			WriteEvent(10);
		}

		/// <summary>
		/// reconnectIn is a string, so the caller decides how the delay is written, and it is
		/// logged as given.
		/// </summary>
		[Event(11, Message = "Notifications worker has been disconnected from service bus synchronization queue. Reconnect in {0}.",
			Level = EventLevel.Warning)]
		public void DisconnectedFromServiceBusSynchronizationQueue(string reconnectIn)
		{
			WriteEvent(11, reconnectIn);
		}

		[Event(12, Message = "Device '{0}' has been connected to the service bus synchronization queue (connection id = {1}, all connections: {2}).",
			Level = EventLevel.Verbose)]
		public void DeviceConnectedToTheSynchronizationServiceBusQueue(string key, string id, string allConnections)
		{
			WriteEvent(12, key, id, allConnections);
		}

		[Event(13, Message = "Device '{0}' has been disconnected from the service bus synchronization queue (connection id = {1}, all connections: {2}).",
			Level = EventLevel.Verbose)]
		public void DeviceDisconnectedFromTheSynchronizationServiceBusQueue(string key, string id, string allConnections)
		{
			WriteEvent(13, key, id, allConnections);
		}

		/// <summary>
		/// Events 14 and 15 are warnings for a device key that is no longer connected when a
		/// synchronization request or lock notice is due.
		/// </summary>
		[Event(14, Message = "Device '{0}' cannot be notified with synchronization request because it is not connected anymore.",
			Level = EventLevel.Warning)]
		public void DeviceCannotBeNotifiedWithSychronizationRequest(string key)
		{
			WriteEvent(14, key);
		}

		[Event(15, Message = "Device '{0}' cannot be notified with lock notice because it is not connected anymore.",
			Level = EventLevel.Warning)]
		public void DeviceCannotBeNotifiedWithLockNotice(string key)
		{
			WriteEvent(15, key);
		}

		/// <summary>
		/// Parameters run customerId, then userName, so the message starts with the customer/user
		/// prefix that most events here use.
		/// </summary>
		[Event(16, Message = "{0}/{1}: Web request '{2}' non-critical: {3}", Level = EventLevel.Verbose)]
		public void WebRequestFailure(int customerId, string userName, string address, string message)
		{
			WriteEvent(16, customerId, userName, address, message);
		}

		/// <summary>
		/// Keeps only exception.Message, unlike the lock-status overload that logs ToString, so no
		/// stack trace reaches event 16. A null exception yields a null message.
		/// </summary>
		[NonEvent]
		public void WebRequestFailure(int customerId, string userName, string address, Exception exception)
		{
			WebRequestFailure(customerId, userName, address, exception?.Message);
		}

		/// <summary>
		/// Reads the customer id and user name from Thread.CurrentPrincipal, so the result depends
		/// on the calling thread's principal. For customer 7 and user name admin, it writes
		/// "7/admin:" followed by the exception's ToString output to event 9. The result of
		/// TryGetCustomerId is not checked, so customerId holds whatever value the out argument is
		/// left with.
		/// </summary>
		[NonEvent]
		public void Failure(Exception exception)
		{
			Thread.CurrentPrincipal.TryGetCustomerId(out var customerId);
			var userName = Thread.CurrentPrincipal.GetUserName();
			Failure($"{customerId}/{userName}:{exception}");
		}

		[Event(17, Message = "{0}/SignalR connection for device = '{1}' failed with message: '{2}'",
			Level = EventLevel.Verbose)]
		public void SignalRConnectionFailed(int customerId, string deviceId, string message)
		{
			WriteEvent(17, customerId, deviceId, message);
		}

		[Event(18, Message = "{0}/SignalR connection for device = '{1}' changed state from '{2}' to '{3}'",
			Level = EventLevel.Verbose)]
		public void SignalRConnectionStateChanged(int customerId, string deviceId, string oldState, string newState)
		{
			WriteEvent(18, customerId, deviceId, oldState, newState);
		}

		#endregion

		#region SignalR Hub Events

		/// <summary>
		/// Events 19 to 27 log hub users and calls. Most take customerId first to keep the same
		/// customer prefix in the message.
		/// </summary>
		[Event(19, Message = "{0}/User '{1}' connected to the SignalR hub '{2}'.",
			Level = EventLevel.Informational)]
		public void UserConnectedToSignalRHub(int customerId, string user, string hub)
		{
			WriteEvent(19, customerId, user, hub);
		}

		[Event(20, Message = "{0}/User '{1}' disconnected from the SignalR hub '{2}'.",
			Level = EventLevel.Informational)]
		public void UserDisconnectedFromSignalRHub(int customerId, string user, string hub)
		{
			WriteEvent(20, customerId, user, hub);
		}

		[Event(21, Message = "{0}/User '{1}' has been reconnected to the SignalR hub '{2}'.",
			Level = EventLevel.Informational)]
		public void UserHasBeenReconnectedToTheSignalRHub(int customerId, string user, string hub)
		{
			WriteEvent(21, customerId, user, hub);
		}

		/// <summary>
		/// parameters arrives as one string already formatted by the caller.
		/// </summary>
		[Event(22, Message = "{0}/Method '{1}' on hub '{2}' called with parameters '{3}'.",
			Level = EventLevel.Verbose)]
		public void MethodCalledOnSignalRHub(int customerId, string method, string hub, string parameters)
		{
			WriteEvent(22, customerId, method, hub, parameters);
		}

		/// <summary>
		/// Events 23 and 24 report a wait for a connection. Events 56 and 57 report that the same
		/// kind of wait was cancelled, with matching arguments.
		/// </summary>
		[Event(23,
			Message = "{0}/Method '{1}' on hub '{2}' cannot be called, waiting for customer connection.", Level = EventLevel.Warning)]
		public void WaitingForCustomerConnectionToSignalRHub(int customerId, string method, string hub)
		{
			WriteEvent(23, customerId, method, hub);
		}

		[Event(24, Message = "Method '{0}' on hub '{1}' cannot be called, waiting for any connection.",
			Level = EventLevel.Warning)]
		public void WaitingForAnyConnectionToSignalRHub(string method, string hub)
		{
			WriteEvent(24, method, hub);
		}

		[Event(25,
			Message = "{0}/User '{1}' connection to the SignalR hub '{2}' is not available anymore (user logged out, closed browser) and therefore cannot be '{3}'.",
			Level = EventLevel.Verbose)]
		public void ConnectionToSignalRHubNotAvailableAnymore(int customerId, string user, string hub, string action)
		{
			WriteEvent(25, customerId, user, hub, action);
		}

		[Event(26, Message = "New service instance '{0}' connected, notifying all active connections from hub.",
			Level = EventLevel.Informational)]
		public void NewInstanceConnectedToSignalR(string instanceName)
		{
			WriteEvent(26, instanceName);
		}

		[Event(27, Message = "{0}/{1} SignalR slow connection detected.",
			Level = EventLevel.Warning)]
		public void SignalRSlowConnectionDetected(int customerId, string deviceId)
		{
			WriteEvent(27, customerId, deviceId);
		}

		#endregion

		#region Shop Floor Instances

		/// <summary>
		/// Events 28 to 33 log SFI hub connections, each identified by instanceName and
		/// connectionId.
		/// </summary>
		[Event(28, Message = "{0}/{1} On-premise device has been connected from instance '{2}/{3}' to the SFI hub.",
			Level = EventLevel.Informational)]
		public void OnPremiseDeviceConnectedToSFIHub(int customerId, string deviceId, string instanceName, string connectionId)
		{
			WriteEvent(28, customerId, deviceId, instanceName, connectionId);
		}

		/// <summary>
		/// The template shows connectionId as {4} next to instanceName and stopCalled as {3} at the
		/// end, since placeholders pick parameters by position.
		/// </summary>
		[Event(29, Message = "{0}/{1} On-premise device has been disconnected from instance '{2}/{4}' from the SFI hub (stop called = {3}).",
			Level = EventLevel.Informational)]
		public void OnPremiseDeviceDisconnectedFromSFIHub(int customerId, string deviceId, string instanceName, bool stopCalled, string connectionId)
		{
			WriteEvent(29, customerId, deviceId, instanceName, stopCalled, connectionId);
		}

		[Event(30, Message = "{0}/{1} On-premise device has been reconnected from instance '{2}/{3}' to the SFI hub.",
			Level = EventLevel.Verbose)]
		public void OnPremiseDeviceReconnectedToSFIHub(int customerId, string deviceId, string instanceName, string connectionId)
		{
			WriteEvent(30, customerId, deviceId, instanceName, connectionId);
		}

		[Event(31, Message = "Cloud instance '{0}/{1}' connected to the SFI hub.",
			Level = EventLevel.Informational)]
		public void CloudInstanceConnectedToSFIHub(string instanceName, string connectionId)
		{
			WriteEvent(31, instanceName, connectionId);
		}

		/// <summary>
		/// As in event 29, {2} is connectionId and {1} is stopCalled, so the display order differs
		/// from the parameter order.
		/// </summary>
		[Event(32, Message = "Cloud instance '{0}/{2}' disconnected from the SFI hub (stop called = {1}).",
			Level = EventLevel.Informational)]
		public void CloudInstanceDisconnectedFromSFIHub(string instanceName, bool stopCalled, string connectionId)
		{
			WriteEvent(32, instanceName, stopCalled, connectionId);
		}

		[Event(33, Message = "Cloud instance '{0}/{1}' reconnected to the SFI hub.",
			Level = EventLevel.Verbose)]
		public void CloudInstanceReconnectedToSFIHub(string instanceName, string connectionId)
		{
			WriteEvent(33, instanceName, connectionId);
		}

		[Event(34, Message = "{0}/Cloud SFI was notified about new cloud device '{1}'.",
			Level = EventLevel.Verbose)]
		public void NewCloudDeviceNotified(int customerId, string deviceId)
		{
			WriteEvent(34, customerId, deviceId);
		}

		#endregion

		#region Other Events

		/// <summary>
		/// Events 35, 36, 39 and 40 carry no payload, only fixed text at their levels.
		/// </summary>
		[Event(35, Message = "Shop Floor Notifications module starting",
			Level = EventLevel.Informational)]
		public void ShopFloorNotificationsModuleStarting()
		{
			WriteEvent(35);
		}

		[Event(36, Message = "Shop Floor Notifications module started",
			Level = EventLevel.Informational)]
		public void ShopFloorNotificationsModuleStarted()
		{
			WriteEvent(36);
		}

		[Event(37, Message = "{0}/{1} SignalR connection starting for device",
			Level = EventLevel.Informational)]
		public void SignalRConnectionStarting(int customerId, string deviceId)
		{
			WriteEvent(37, customerId, deviceId);
		}

		[Event(38, Message = "{0}/{1} SignalR connection lost for device",
			Level = EventLevel.Warning)]
		public void SignalRConnectionLost(int customerId, string deviceId)
		{
			WriteEvent(38, customerId, deviceId);
		}

		[Event(39, Message = "Service bus connection starting.",
			Level = EventLevel.Informational)]
		public void ServiceBusConnectionStarting()
		{
			WriteEvent(39);
		}

		[Event(40, Message = "Service bus connection lost.",
			Level = EventLevel.Warning)]
		public void ServiceBusConnectionLost()
		{
			WriteEvent(40);
		}

		[Event(41, Message = "Device '{0}' has been notified about confirmation of online status from '{1}'.",
			Level = EventLevel.Verbose)]
		public void DeviceOnlineRequestConfirmationNotified(string deviceId, string username)
		{
			WriteEvent(41, deviceId, username);
		}

		[Event(42, Message = "{0}/Transition of the customer from demo to live (mode '{1}') started by user '{2}' notified to SFIs.",
			Level = EventLevel.Informational)]
		public void TransitionFromDemoToLiveNotified(int customerId, string mode, string userName)
		{
			WriteEvent(42, customerId, mode, userName);
		}

		[Event(43, Message = "{0}/Device '{1}' does not exist to be notified about '{2}'",
			Level = EventLevel.Warning)]
		public void DeviceDoesNotExistToBeNotified(int customerId, string deviceId, string notification)
		{
			WriteEvent(43, customerId, deviceId, notification);
		}

		[Event(44, Message = "{0}/Device '{1}' is not on premise - online notification is not possible.",
			Level = EventLevel.Warning)]
		public void OnlyOnPremiseDeviceCanRequestOnlineConfirmation(int customerId, string deviceId)
		{
			WriteEvent(44, customerId, deviceId);
		}

		[Event(45, Message = "{0}/{1} ShopFloorNotificationsHub: {2}",
			Level = EventLevel.Verbose)]
		public void HubTrace(int customerId, string deviceId, string message)
		{
			WriteEvent(45, customerId, deviceId, message);
		}

		/// <summary>
		/// Takes both notification times as strings. The DateTime overload below formats them
		/// first, so either form can be logged.
		/// </summary>
		[Event(46, Message = "{0}/{1} (on-premise device) health check received from instance '{2}/{3}'. [ClientLastObservedNotification='{4}', ServerLastSentNotification='{5}']",
			Level = EventLevel.Verbose)]
		public void OnPremiseDeviceHealthCheckReceived(int customerId, string deviceId, string instanceName, string connectionId, string lastObservedNotification, string lastSentNotification)
		{
			WriteEvent(46, customerId, deviceId, instanceName, connectionId, lastObservedNotification, lastSentNotification);
		}

		/// <summary>
		/// Formats both DateTime values with DateTimeToString and then calls event 46, whose
		/// payload holds them as strings.
		/// </summary>
		[NonEvent]
		public void OnPremiseDeviceHealthCheckReceived(int customerId, string deviceId, string instanceName, string connectionId, DateTime lastObservedNotification, DateTime lastSentNotification)
		{
			OnPremiseDeviceHealthCheckReceived(customerId, deviceId, instanceName, connectionId, DateTimeToString(lastObservedNotification), DateTimeToString(lastSentNotification));
		}

		/// <summary>
		/// {0}/{1} are instanceName and connectionId. No customer id is part of this event.
		/// </summary>
		[Event(47, Message = "{0}/{1} (cloud device) health check received. [ClientLastObservedNotification='{2}', ServerLastSentNotification='{3}']",
			Level = EventLevel.Verbose)]
		public void CloudInstanceHealthCheckReceived(string instanceName, string connectionId, string lastObservedNotification, string lastSentNotification)
		{
			WriteEvent(47, instanceName, connectionId, lastObservedNotification, lastSentNotification);
		}

		/// <summary>
		/// Same conversion as the on-premise overload, feeding event 47.
		/// </summary>
		[NonEvent]
		public void CloudInstanceHealthCheckReceived(string instanceName, string connectionId, DateTime lastObservedNotification, DateTime lastSentNotification)
		{
			CloudInstanceHealthCheckReceived(instanceName, connectionId, DateTimeToString(lastObservedNotification), DateTimeToString(lastSentNotification));
		}

		[Event(48, Message = "{0}/{1} SignalR health check called and succeeded.",
			Level = EventLevel.Verbose)]
		public void HealthCheckSucceeded(int customerId, string deviceId)
		{
			WriteEvent(48, customerId, deviceId);
		}

		[Event(49, Message = "{0}/SignalR health check for device = '{1}' called but was unsuccessful.",
			Level = EventLevel.Verbose)]
		public void HealthCheckUnsuccessful(int customerId, string deviceId)
		{
			WriteEvent(49, customerId, deviceId);
		}

		/// <summary>
		/// times is an int count logged with the message text. This method does not check it.
		/// </summary>
		[Event(50, Message = "{0}/{1} SignalR health check failed {2} times ({3}).",
			Level = EventLevel.Verbose)]
		public void SignalRHealthCheckFailed(int customerId, string deviceId, int times, string message)
		{
			WriteEvent(50, customerId, deviceId, times, message);
		}

		[Event(51, Message = "{0}/{1} SignalR health check handler started.",
			Level = EventLevel.Verbose)]
		public void SignalRHealthCheckHandlerStarted(int customerId, string deviceId)
		{
			WriteEvent(51, customerId, deviceId);
		}

		[Event(52, Message = "{0}/{1} SignalR health check handler ended.",
			Level = EventLevel.Verbose)]
		public void SignalRHealthCheckHandlerEnded(int customerId, string deviceId)
		{
			WriteEvent(52, customerId, deviceId);
		}

		/// <summary>
		/// connectionId fills the instance slot {0}, and both notification times come as strings.
		/// </summary>
		[Event(53, Message = "SFI Health check received from instance '{0}'. [ClientLastObservedNotification='{1}', ServerLastSentNotification='{2}']",
			Level = EventLevel.Verbose)]
		public void DailyUseHealthCheckReceived(string connectionId, string lastObservedNotification, string lastSentNotification)
		{
			WriteEvent(53, connectionId, lastObservedNotification, lastSentNotification);
		}

		/// <summary>
		/// Formats both DateTime values with DateTimeToString and then calls event 53.
		/// </summary>
		[NonEvent]
		public void DailyUseHealthCheckReceived(string connectionId, DateTime lastObservedNotification, DateTime lastSentNotification)
		{
			DailyUseHealthCheckReceived(connectionId, DateTimeToString(lastObservedNotification), DateTimeToString(lastSentNotification));
		}

		[Event(54, Message = "{0}/{1} Sending SignalR health check.",
			Level = EventLevel.Verbose)]
		public void HealthCheckSending(int customerId, string deviceId)
		{
			WriteEvent(54, customerId, deviceId);
		}

		[Event(55, Message = "{0}/SignalR notification '{1}' received with parameters '{2}'.",
			Level = EventLevel.Verbose)]
		public void NotificationReceived(int customerId, string notification, string parameters)
		{
			WriteEvent(55, customerId, notification, parameters);
		}

		/// <summary>
		/// Joins the parameters with ", " after calling ToString on each. A null array gives an
		/// empty string and a null element gives an empty slot, so arguments 5, null, "a" log "5, ,
		/// a". A single string argument binds to the event overload above instead, and is logged
		/// unchanged.
		/// </summary>
		[NonEvent]
		public void NotificationReceived(int customerId, string notification, params object[] parameters)
		{
			NotificationReceived(customerId, notification, string.Join(", ", (parameters ?? Array.Empty<object>()).Select(x => x?.ToString())));
		}

		[Event(56, Message = "{0}/Waiting for customer connection to signal method '{1}' on hub '{2}' cancelled.",
			Level = EventLevel.Warning)]
		public void WaitingForCustomerConnectionToSignalRHubCancelled(int customerId, string method, string hub)
		{
			WriteEvent(56, customerId, method, hub);
		}

		[Event(57, Message = "Waiting for any connection to signal method '{0}' on hub '{1}' cancelled.",
			Level = EventLevel.Warning)]
		public void WaitingForAnyConnectionToSignalRHubCancelled(string method, string hub)
		{
			WriteEvent(57, method, hub);
		}

		/// <summary>
		/// Events 58 to 62 share the "SignalR: {0}" template and differ only in level, from Verbose
		/// up to Critical, so listeners can filter them by level.
		/// </summary>
		[Event(58, Message = "SignalR: {0}", Level = EventLevel.Verbose)]
		public void SignalRHubVerbose(string message)
		{
			WriteEvent(58, message);
		}

		[Event(59, Message = "SignalR: {0}", Level = EventLevel.Informational)]
		public void SignalRHubInfo(string message)
		{
			WriteEvent(59, message);
		}

		[Event(60, Message = "SignalR: {0}", Level = EventLevel.Warning)]
		public void SignalRHubWarn(string message)
		{
			WriteEvent(60, message);
		}

		[Event(61, Message = "SignalR: {0}", Level = EventLevel.Error)]
		public void SignalRHubError(string message)
		{
			WriteEvent(61, message);
		}

		[Event(62, Message = "SignalR: {0}", Level = EventLevel.Critical)]
		public void SignalRHubCritical(string message)
		{
			WriteEvent(62, message);
		}

		#endregion

		/// <summary>
		/// Format "s" gives the sortable pattern year-month-day, T, hours:minutes:seconds, with no
		/// fraction of a second and no time zone. Two values differing only in milliseconds or Kind
		/// therefore log the same text.
		/// </summary>
		[SuppressMessage("ReSharper", "RedundantStringFormatCall")]
		private string DateTimeToString(DateTime value) => value.ToString("s");

		/// <summary>
		/// Event 63 is declared after the helper, but its ID still follows 62 in the sequence.
		/// </summary>
		[Event(63, Message = "Deleting of customer {0} started by user '{1}' notified to SFIs.",
			Level = EventLevel.Informational)]
		public void DeleteCustomerNotified(int customerId, string userName)
		{
			WriteEvent(63, customerId, userName);
		}

		[Event(64, Message = "{0}/{1}: Notification about synchronization changes sent by '{2}'.",
			Level = EventLevel.Verbose)]
		public void SynchronizationChangesNotificationSent(int customerId, string deviceId, string user)
		{
			WriteEvent(64, customerId, deviceId, user);
		}

		/// <summary>
		/// The true argument makes Lazy thread-safe, so concurrent first reads of Log still build
		/// one instance and register it once.
		/// </summary>
		private static readonly Lazy<NotificationEventSource> _instance = new Lazy<NotificationEventSource>(
			() => new NotificationEventSource(),
			true
		);
	}
}
