/*
 * Declares the stock module's event provider. Each event method writes one structured event, and
 * its Event attribute sets the id, level, message template and, in one case, a task and tag. The
 * constructor puts a fixed prefix on the given name to form the provider name and, unless that
 * name is "Tests", passes the new source to LogListener. Outside callers can't call the protected
 * constructor, so they reach shared sources through the two static properties. The events cover
 * start-up, SignalR and admin portal synchronization, Trajectory notifications, vending
 * transactions, Apex setup, configuration scans and stock optimization.
 */
using System;
using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using static TorvaNia.Infrastructure.Logging.StorageEventListener;
using EventTags = Eldatix.TorvaNia.Stock.Crosscutting.StockEventSource.Tags;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        /// <summary>
        /// The provider name becomes "TorvaNia-Stock-" plus name; for example, "Tests" gives
        /// "TorvaNia-Stock-Tests". Listeners enable a source by this full name, and EventSource
        /// derives the provider GUID from it. Changing the prefix or the argument therefore
        /// detaches existing trace sessions.
        /// </summary>
        protected StockEventSource(string name) : base($"TorvaNia-Stock-{name}")
        {
            // The comparison is exact and case-sensitive, so only the argument "Tests" skips
            // registration. A source built with "tests" or "UnitTests" is still handed to
            // LogListener.
            if (name != "Tests")
            {
                // Registration runs inside the constructor, so the listener receives a source
                // whose derived constructors have not finished yet. Keep this call after any state
                // that RegisterEvents might read is set, and don't move state set-up into a
                // derived constructor.
                LogListener.RegisterEvents(this);
            }
        }

        /// <summary>
        /// Returns AdministrationInstance.Value on every read. This property and
        /// DailyUseInstanceLog are the only public ways shown here to get a StockEventSource.
        /// </summary>
        public static StockEventSource AdministrationLog => AdministrationInstance.Value;
        /// <summary>
        /// Counterpart of AdministrationLog that reads DailyUseInstance.Value. Callers choose which
        /// provider receives their events by choosing the property.
        /// </summary>
        public static StockEventSource DailyUseInstanceLog => DailyUseInstance.Value;

        protected override void Dispose(bool disposing)
        {
            // nothing special to dispose
        }

        /// <summary>
        /// Id 32001 sits far outside the run of small ids used below. Event ids must be unique
        /// across the whole partial class, so any new event must avoid both this value and 1–92.
        /// </summary>
        [Event(32001, Message = "{0}", Level = EventLevel.Warning)]
        public void ConcurrencyConflict(string message) { WriteEvent(32001, message); }

        /// <summary>
        /// Id 1 with a bare "{0}" template means the listener's formatted message is exactly the
        /// caller's string. For example, Failure("Disk full") renders as "Disk full".
        /// </summary>
        [Event(1, Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message) { WriteEvent(1, message); }

        /// <summary>
        /// This is the only event here that sets a Task and Tags. Listeners can therefore filter it
        /// by the Application task or by the RequiresUserReport tag without matching on its message
        /// text.
        /// </summary>
        [Event(2, Message = "Error reported from the frontend: {0}.", Level = EventLevel.Error, Task = Tasks.Application, Tags = EventTags.RequiresUserReport)]
        public void FrontEndError(string errorMessage) { this.WriteEvent(2, errorMessage); }

        /// <summary>
        /// StockModuleStarting and StockModuleStarted carry no payload. The id alone tells a
        /// consumer which phase was reached, and seeing 3 without a later 4 points to a start-up
        /// that stopped part-way.
        /// </summary>
        [Event(3, Message = "Stock module starting", Level = EventLevel.Informational)]
        public void StockModuleStarting() { WriteEvent(3); }

        [Event(4, Message = "Stock module started", Level = EventLevel.Informational)]
        public void StockModuleStarted() { WriteEvent(4); }

        /// <summary>
        /// For this event and every one below, the number passed to WriteEvent must equal the id in
        /// its Event attribute. EventSource links the payload to the attribute's metadata by that
        /// id, so a mismatch logs the data under another event's description.
        /// </summary>
        [Event(5, Message = "SignalR client connected", Level = EventLevel.Informational)]
        public void SignalrClientConnected() { WriteEvent(5); }

        [Event(6, Message = "SignalR client disconnected", Level = EventLevel.Informational)]
        public void SignalrClientDisconnected() { WriteEvent(6); }

        [Event(7, Message = "SignalR synchronization complete message published", Level = EventLevel.Informational)]
        public void SignalrSynchronizationComplete() { WriteEvent(7); }

        [Event(8, Message = "Admin portal is not available for synchronization.", Level = EventLevel.Error)]
        public void AdminPortalNotAvailableForSynchronization() { WriteEvent(8); }

        [Event(9, Message = "No customer is available on AdminPortal for synchronization.", Level = EventLevel.Warning)]
        public void NoCustomerAvailableForSynchronization() { WriteEvent(9); }

        /// <summary>
        /// The int is formatted into the template, so customer 42 renders as "No cloud device is
        /// available on AdminPortal for customer '42'."
        /// </summary>
        [Event(10, Message = "No cloud device is available on AdminPortal for customer '{0}'.", Level = EventLevel.Warning)]
        public void NoCloudDeviceAvailableForSynchronization(int customerId) { WriteEvent(10, customerId); }

        /// <summary>
        /// reconnectIn is taken as a preformatted string, not a TimeSpan. The caller decides the
        /// text that appears after "reconnecting in", for example "00:00:30" or "30 s".
        /// </summary>
        [Event(11, Message = "Connection to admin portal SignalR lost for customer '{0}', device '{1}', reconnecting in {2}.", Level = EventLevel.Informational)]
        public void ConnectionToAdminPortalSignalRLost(int customerId, string deviceId, string reconnectIn)
        {
            // The arguments are passed in the order the method declares them. EventSource names
            // and types payload fields after the method's parameters, so reordering them here but
            // not in the signature would mislabel the fields.
            WriteEvent(11, customerId, deviceId, reconnectIn);
        }

        [Event(12, Message = "Connecting to admin portal SignalR for customer '{0}', device '{1}'.", Level = EventLevel.Informational)]
        public void ConnectingToAdminPortalSignalR(int customerId, string deviceId)
        {
            WriteEvent(12, customerId, deviceId);
        }

        [Event(13, Message = "Synchronization forced from admin portal for customer '{0}' and device '{1}' (changes only: {2}).", Level = EventLevel.Informational)]
        public void SynchronizationForcedFromAdminPortal(int customerId, string deviceId, bool changesOnly)
        {
            // A bool argument is formatted into the template as True or False. For example, (7,
            // "D1", true) renders as "...for customer '7' and device 'D1' (changes only: True)."
            WriteEvent(13, customerId, deviceId, changesOnly);
        }

        [Event(14, Message = "Connection to the Admin Portal is not available for device {0}. Rescheduled.", Level = EventLevel.Informational)]
        public void ConnectionToTheAdminPortalIsNotAvailableForTheSynchronization(string deviceId)
        {
            WriteEvent(14, deviceId);
        }

        /// <summary>
        /// The method name mentions modules and the message mentions shelves, but the payload is a
        /// single string that the caller has already formatted. The text after "Found shelves:" is
        /// whatever list format the caller produced.
        /// </summary>
        [Event(15, Message = "Lantario Configuration: scannig for new shelves. Found shelves: {0}", Level = EventLevel.Informational)]
        public void LantarioConfigurationNewDataForModules(string modules)
        {
            WriteEvent(15, modules);
        }

        /// <summary>
        /// This event, like events 17 and 18, sets no Level, so the EventAttribute default applies.
        /// A listener enabled only at a stated level may treat these differently from the events
        /// that give one explicitly.
        /// </summary>
        [Event(16, Message = "Lantario Configuration: codes updated for module {0} and location {1}, added: {2}, removed: {3}, existing: {4}")]
        public void ConfigurationServiceUpdatedCodesForLocation(string module, string location, string added, string removed, string existing)
        {
            WriteEvent(16, module, location, added, removed, existing);
        }

        /// <summary>
        /// The added, removed and existing values arrive as strings, so counts or code lists must
        /// be formatted by the caller before logging.
        /// </summary>
        [Event(17, Message = "Lantario Configuration: codes updated for {0}, added: {1}, removed: {2}, existing: {3}")]
        public void ConfigurationServiceUpdatedCodesForModule(string module, string added, string removed, string existing)
        {
            WriteEvent(17, module, added, removed, existing);
        }

        /// <summary>
        /// numberOfItems fills the "({0} item(s))" slot. For example, (3, "a@x;b@x") renders as
        /// "Inventory summary (3 item(s)) has been sent to 'a@x;b@x'."
        /// </summary>
        [Event(18, Message = "Inventory summary ({0} item(s)) has been sent to '{1}'.")]
        public void InventorySummarySendToEmail(int numberOfItems, string emails)
        {
            WriteEvent(18, numberOfItems, emails);
        }

        [Event(19, Message = "Unable to find pick for canceling usage costs of autoscrapped serialized item instance {0}.", Level = EventLevel.Warning)]
        public void UnableToFindPickForCancelingAutoScrappedUsageCost(string instance) { WriteEvent(19, instance); }

        [Event(20, Message = "Usage costs of autoscrapped serialized item {0} were reverted.", Level = EventLevel.Informational)]
        public void UsageCostsOfAutomaticallyScrappedItemHasBeenReverted(string instance) { WriteEvent(20, instance); }

        [Event(21, Message = "Admin portal is not available for getting locations of item {0}.", Level = EventLevel.Warning)]
        public void AdminPortalNotAvailableForGettingItemLocations(string itemId) { WriteEvent(21, itemId); }

        [Event(22, Message = "Admin portal is not available for getting orders of item {0}.", Level = EventLevel.Warning)]
        public void AdminPortalNotAvailableForGettingItemOrders(string itemId) { WriteEvent(22, itemId); }

        /// <summary>
        /// The document is identified only by the caller's string. Compare event 88, which also
        /// carries a customer id for document problems seen through the admin portal.
        /// </summary>
        [Event(23, Message = "Stream for the document {0} cannot be downloaded from the storage.", Level = EventLevel.Warning)]
        public void StreamForTheDocumentCannotBeDownloaded(string document)
        {
            WriteEvent(23, document);
        }

        [Event(24, Message = "Admin Portal address for the synchronization cannot be resolved for device {0}.", Level = EventLevel.Warning)]
        public void AdminPortalAddressForTheSynchronizationCannotBeResolved(string deviceId)
        {
            WriteEvent(24, deviceId);
        }

        [Event(25, Message = "Cloud synchronization started.", Level = EventLevel.Informational)]
        public void CloudSynchronizationStarted()
        {
            WriteEvent(25);
        }

        /// <summary>
        /// The elapsed time arrives as text, so the template shows it exactly as the caller
        /// formatted it. Events 25 and 26 mark the start and end of one synchronization run.
        /// </summary>
        [Event(26, Message = "Cloud synchronization completed in {0}.", Level = EventLevel.Informational)]
        public void CloudSynchronizationCompleted(string time)
        {
            WriteEvent(26, time);
        }

        /// <summary>
        /// Events 27 and 28 use Verbose, the most detailed level. A listener enabled at
        /// Informational or lower does not receive these delay markers, but it does still receive
        /// the start and completion events.
        /// </summary>
        [Event(27, Message = "Cloud synchronization delay started.", Level = EventLevel.Verbose)]
        public void CloudSynchronizationDelayStarted()
        {
            WriteEvent(27);
        }

        [Event(28, Message = "Cloud synchronization delay completed.", Level = EventLevel.Verbose)]
        public void CloudSynchronizationDelayCompleted()
        {
            WriteEvent(28);
        }

        [Event(29, Message = "Confirmation of device id={0} lock status failed with exception {1}.", Level = EventLevel.Warning)]
        public void ConfirmationOfDeviceLockStatusFailed(string deviceId, string message)
        {
            WriteEvent(29, deviceId, message);
        }

        /// <summary>
        /// Many of the methods below take customerId first and print it as the "{0}:" or "{0}/"
        /// prefix. Keeping it first lets log lines from different customers be grouped by their
        /// leading number.
        /// </summary>
        [Event(30, Message = "{0}: Item {1} detected at critical level but no email is set to send notification.", Level = EventLevel.Verbose)]
        public void ItemAtCriticalLevelNoNotificationSet(int customerId, string itemId)
        {
            WriteEvent(30, customerId, itemId);
        }

        [Event(31, Message = "{0}: No device assignment for item id '{1}' and device id '{2}'.", Level = EventLevel.Warning)]
        public void NoDeviceAssignment(int customerId, string itemId, string deviceId)
        {
            WriteEvent(31, customerId, itemId, deviceId);
        }

        [Event(32, Message = "{0}: No target email specified to send: {1}", Level = EventLevel.Warning)]
        public void NoTargetEmailSpecifiedToSendEmail(int customerId, string email)
        {
            WriteEvent(32, customerId, email);
        }

        [Event(33, Message = "{0}: Item {1} detected with loan time exceeded but no email is set to send notification.", Level = EventLevel.Verbose)]
        public void LoanTimeExceededNoNotificationSet(int customerId, string itemId)
        {
            WriteEvent(33, customerId, itemId);
        }

        [Event(34, Message = "{0}: Apex item '{1}' already exists, reusing...", Level = EventLevel.Informational)]
        public void ApexItemAlreadyExists(int customerId, string itemId)
        {
            WriteEvent(34, customerId, itemId);
        }

        [Event(35, Message = "{0}: Apex storage device ({1}) already registered in the trajectory watcher.", Level = EventLevel.Warning)]
        public void ApexStorageDeviceAlreadyRegistered(int customerId, string serialNumber)
        {
            WriteEvent(35, customerId, serialNumber);
        }

        [Event(36, Message = "{0}: Apex product group '{1}' already exists, reusing...", Level = EventLevel.Informational)]
        public void ApexProductGroupAlreadyExists(int customerId, string name)
        {
            WriteEvent(36, customerId, name);
        }

        [Event(37, Message = "{0}: Apex storage device ({1}) was not registered in the trajectory watcher.", Level = EventLevel.Warning)]
        public void ApexStorageDeviceWasNotRegistered(int customerId, string serialNumber)
        {
            WriteEvent(37, customerId, serialNumber);
        }

        [Event(38, Message = "Trajectory notifications worker started.", Level = EventLevel.Informational)]
        public void TrajectoryNotificationsWorkerStarted()
        {
            WriteEvent(38);
        }

        [Event(39, Message = "Trajectory notifications worker cancelled.", Level = EventLevel.Informational)]
        public void TrajectoryNotificationsWorkerCancelled()
        {
            WriteEvent(39);
        }

        [Event(40, Message = "Trajectory notifications worker stopped.", Level = EventLevel.Informational)]
        public void TrajectoryNotificationsWorkerStopped()
        {
            WriteEvent(40);
        }

        /// <summary>
        /// When a call passes more than three values, or types that no typed WriteEvent overload
        /// covers, it compiles to the params object[] overload, which boxes each value. Such calls
        /// cost more than the one- and two-argument events above.
        /// </summary>
        [Event(41, Message = "{0}/Trajectory notifications worker received trasaction ({1}) from user ({2}).", Level = EventLevel.Informational)]
        public void TrajectoryNotificationsWorkerIncommingTransaction(int customerId, string id, string user)
        {
            WriteEvent(41, customerId, id, user);
        }

        [Event(42, Message = "Trajectory notifications worker failed during processing of message ({0}): {1}", Level = EventLevel.Warning)]
        public void TrajectoryNotificationsWorkerMessageProcessingFailed(string messageType, string exception)
        {
            WriteEvent(42, messageType, exception);
        }

        [Event(43, Message = "Trajectory notifications worker received message of type '{0}'.", Level = EventLevel.Verbose)]
        public void TrajectoryNotificationsWorkerIncommingMessage(string messageType)
        {
            WriteEvent(43, messageType);
        }

        [Event(44, Message = "{0}/Trajectory notifications worker failed during consuming of transaction for user '{1}': {2}", Level = EventLevel.Warning)]
        public void TrajectoryNotificationsWorkerMessageConsumingFailed(int customerId, string userName, string exception)
        {
            WriteEvent(44, customerId, userName, exception);
        }

        [Event(45, Message = "{0}/Trajectory notifications worker received low quantity notification about '{1}' with quantity '{2}'.", Level = EventLevel.Informational)]
        public void TrajectoryNotificationsWorkerIncommingLowQuantityNotification(int customerId, string productSku, int quantity)
        {
            WriteEvent(45, customerId, productSku, quantity);
        }

        [Event(46, Message = "{0}/Trajectory notifications worker received quantity changed notification about '{1}' with quantity '{2}' and status '{3}'.", Level = EventLevel.Informational)]
        public void TrajectoryNotificationsWorkerIncommingQuantityChangedNotification(int customerId, string productSku, int quantity, string status)
        {
            WriteEvent(46, customerId, productSku, quantity, status);
        }

        /// <summary>
        /// The template's slots are out of order. {1} is productSku and {2} is quantity, so (5,
        /// "SKU1", 10, "err") renders as "5/... quantity change (10) for 'SKU1': err". Keep the
        /// argument order and the placeholder indexes in step when editing.
        /// </summary>
        [Event(47, Message = "{0}/Trajectory notifications worker failed during consuming of quantity change ({2}) for '{1}': {3}", Level = EventLevel.Warning)]
        public void TrajectoryNotificationsWorkerQuantityChangedConsumingFailed(int customerId, string productSku, int quantity, string exception)
        {
            WriteEvent(47, customerId, productSku, quantity, exception);
        }

        /// <summary>
        /// The user is the last argument but appears first in the text through {5}. For example,
        /// user "ann" with item "I1" renders as "inventory created for 'ann' (item: I1, ...".
        /// </summary>
        [Event(48, Message = "{0}/Vending: inventory created for '{5}' (item: {1}, location: {2}, quantity: {3}, reason: {4}) ", Level = EventLevel.Verbose)]
        public void VendingInventoryCreated(int customerId, string item, string location, int quantity, string reason, string user)
        {
            WriteEvent(48, customerId, item, location, quantity, reason, user);
        }

        /// <summary>
        /// user is index 4 here, shown first in the message, while transactionId and pickListId
        /// fill {5} and {6}. Event 49 is the longest payload in the file, at seven values.
        /// </summary>
        [Event(49, Message = "{0}/Vending: pick created for '{4}' (item: {1}, location: {2}, quantity: {3}, transaction id: {5}, pick list id: {6}) ", Level = EventLevel.Verbose)]
        public void VendingPickCreated(int customerId, string item, string location, int quantity, string user, string transactionId, string pickListId)
        {
            WriteEvent(49, customerId, item, location, quantity, user, transactionId, pickListId);
        }

        [Event(50, Message = "{0}/Integration: assignment not found for '{1}', product '{2}' and quantity {3}", Level = EventLevel.Warning)]
        public void IntegrationAssignmentNotFound(int customerId, string type, string product, int quantity)
        {
            WriteEvent(50, customerId, type, product, quantity);
        }

        [Event(51, Message = "{0}/Integration: stock location '{1}' status changed from '{2}' to '{3}'.", Level = EventLevel.Informational)]
        public void StockLocationStatusChanged(int customerId, string stockLocation, string from, string to)
        {
            WriteEvent(51, customerId, stockLocation, from, to);
        }

        [Event(52, Message = "{0}/Vending: return created for '{4}' (item: {1}, location: {2}, quantity: {3}, transactionId: {5}) ", Level = EventLevel.Verbose)]
        public void VendingReturnCreated(int customerId, string item, string location, int quantity, string user, string transactionId)
        {
            WriteEvent(52, customerId, item, location, quantity, user, transactionId);
        }

        [Event(53, Message = "{0}/Vending: restock created for '{4}' (item: {1}, location: {2}, quantity: {3}, transactionId: {5}) ", Level = EventLevel.Verbose)]
        public void VendingRestockCreated(int customerId, string item, string location, int quantity, string user, string transactionId)
        {
            WriteEvent(53, customerId, item, location, quantity, user, transactionId);
        }

        [Event(54, Message = "{0}/Vending: withdraw created for '{4}' (item: {1}, location: {2}, quantity: {3}, transactionId: {5}) ", Level = EventLevel.Verbose)]
        public void VendingWithdrawCreated(int customerId, string item, string location, int quantity, string user, string transactionId)
        {
            WriteEvent(54, customerId, item, location, quantity, user, transactionId);
        }

        [Event(55, Message = "{0}: Apex default product access for item '{1}' already exists, reusing...", Level = EventLevel.Informational)]
        public void ApexDefaultProductAccessAlreadyExists(int customerId, string itemId)
        {
            WriteEvent(55, customerId, itemId);
        }

        [Event(56, Message = "{0}: Apex product access for item '{1}' already exists, reusing...", Level = EventLevel.Informational)]
        public void ApexProductAccessAlreadyExists(int customerId, string itemId)
        {
            WriteEvent(56, customerId, itemId);
        }

        [Event(57, Message = "{0}: Apex position group control for '{1}' already exists, reusing...", Level = EventLevel.Informational)]
        public void ApexPositionGroupControlAlreadyExists(int customerId, string address)
        {
            WriteEvent(57, customerId, address);
        }

        [Event(58, Message = "{0}: Removing storage device {1} information from trajectory failed. Ignoring... Exception: {2}", Level = EventLevel.Warning)]
        public void RemovingStorageDeviceFromTrajectoryFailed(int customerId, string storageDevice, string exception)
        {
            WriteEvent(58, customerId, storageDevice, exception);
        }

        /// <summary>
        /// Same template shape as event 47: quantity fills {2} in parentheses before the SKU in
        /// '{1}'.
        /// </summary>
        [Event(59, Message = "{0}/Trajectory notifications worker failed during consuming of low quantity ({2}) for '{1}': {3}", Level = EventLevel.Warning)]
        public void TrajectoryNotificationsWorkerLowQuantityConsumingFailed(int customerId, string productSku, int quantity, string exception)
        {
            WriteEvent(59, customerId, productSku, quantity, exception);
        }

        [Event(60, Message = "{0}/Vending: assignment not found for '{1}', location '{2}' and quantity {3}", Level = EventLevel.Warning)]
        public void VendingAssignmentNotFound(int customerId, string type, string location, int quantity)
        {
            WriteEvent(60, customerId, type, location, quantity);
        }

        /// <summary>
        /// "non-critical" is only wording in the template. Both this event and events 74, 75 and 78
        /// put the customer and a second value in a "{0}/{1}:" prefix.
        /// </summary>
        [Event(61, Message = "{0}/{1}: Web request '{2}' non-critical: {3}", Level = EventLevel.Verbose)]
        public void WebRequestFailure(int customerId, string userName, string address, string message)
        {
            WriteEvent(61, customerId, userName, address, message);
        }

        [Event(62, Message = "{0}/Update of the stock location '{1}' and item location assignment '{2}' from Trajectory failed: {3}.", Level = EventLevel.Warning)]
        public void UpdateOfStockLocationFromTrajectoryFailed(int customerId, string stockLocation, string itemLocationAssignment, string message)
        {
            WriteEvent(62, customerId, stockLocation, itemLocationAssignment, message);
        }

        [Event(63, Message = "{0}/Unable to find position info in Trajectory for item location assignment '{1}'.", Level = EventLevel.Warning)]
        public void UnableToFindPositionInfoForStockLocationAssignment(int customerId, string itemLocationAssignment)
        {
            WriteEvent(63, customerId, itemLocationAssignment);
        }

        [Event(64, Message = "{0}/Logged messages by the FrontEnd: {1}", Level = EventLevel.Verbose)]
        public void LoggedMessagesByFrontEnd(int customerId, string messages)
        {
            WriteEvent(64, customerId, messages);
        }

        [Event(65, Message = "{0}/Integration: stock location not found for '{1}', product '{2}' and quantity {3}", Level = EventLevel.Warning)]
        public void IntegrationStockLocationNotFound(int customerId, string type, string product, int quantity)
        {
            WriteEvent(65, customerId, type, product, quantity);
        }

        [Event(66, Message = "{0}/Integration: stock location '{1}' status '{2}' already set.", Level = EventLevel.Verbose)]
        public void StockLocationStatusAlreadySet(int customerId, string stockLocation, string status)
        {
            WriteEvent(66, customerId, stockLocation, status);
        }

        /// <summary>
        /// Counterpart of event 14. Both report a rescheduled connection for a device and differ
        /// only in whether the connection was unavailable or cancelled.
        /// </summary>
        [Event(67, Message = "Connection to the Admin Portal has been cancelled for device {0}. Rescheduled.", Level = EventLevel.Informational)]
        public void ConnectionToTheAdminPortalCancelledForTheSynchronization(string deviceId)
        {
            WriteEvent(67, deviceId);
        }

        [Event(68, Message = "{0}/Failed to create assembly '{1}': withdraw not found for item '{2}'. Creating picks instead.", Level = EventLevel.Warning)]
        public void FailedToCreateAssemblyWithdrawNotFound(int customerId, string assemblyId, string assemblyItemId)
        {
            WriteEvent(68, customerId, assemblyId, assemblyItemId);
        }

        /// <summary>
        /// withdrawQuantity and requiredQuantity fill {2} and {3}. For example, (1, "A9", 2, 5)
        /// renders as "1/Failed to create assembly 'A9': withdraw quantity '2' not equal to
        /// required quantity '5'. Creating picks instead."
        /// </summary>
        [Event(69, Message = "{0}/Failed to create assembly '{1}': withdraw quantity '{2}' not equal to required quantity '{3}'. Creating picks instead.", Level = EventLevel.Warning)]
        public void FailedToCreateAssemblyWithdrawQuantityNotEqualToRequiredQuantity(int customerId, string assemblyId, int withdrawQuantity, int requiredQuantity)
        {
            WriteEvent(69, customerId, assemblyId, withdrawQuantity, requiredQuantity);
        }

        [Event(70, Message = "Starting connections of devices to the Admin Portal", Level = EventLevel.Informational)]
        public void StartingDevicesConnectionToAdminPortal()
        {
            WriteEvent(70);
        }

        /// <summary>
        /// Id 72 follows 70 with no event 71 declared in this part of the class. The id sequence
        /// doesn't need to be contiguous, but every id in use must stay unique.
        /// </summary>
        [Event(72, Message = "Inventory summary for item '{0}' has been sent to '{1}'.", Level = EventLevel.Informational)]
        public void ItemInventorySendToEmail(string itemId, string emails)
        {
            WriteEvent(72, itemId, emails);
        }

        [Event(73, Message = "AutoCrib AutoLockerFX Configuration: new data for locations: {0}", Level = EventLevel.Informational)]
        public void AutoCribAutoLockerFXNewBoardDiscovery(string configuration)
        {
            WriteEvent(73, configuration);
        }

        [Event(74, Message = "{0}/{1}: Confirmation request for online availability received for device from user '{2}'.", Level = EventLevel.Verbose)]
        public void OnlineAvailabilityConfirmationRequestReceived(int customerId, string deviceId, string userName)
        {
            WriteEvent(74, customerId, deviceId, userName);
        }

        [Event(75, Message = "{0}/{1}: Online availability confirmed for device to user '{2}'.", Level = EventLevel.Verbose)]
        public void OnlineAvailabilityConfirmed(int customerId, string deviceId, string userName)
        {
            WriteEvent(75, customerId, deviceId, userName);
        }

        [Event(76, Message = "{0}/Admin Portal notification ({1}) received for different device '{2}' from user '{3}'", Level = EventLevel.Warning)]
        public void NotificationForDifferentDeviceReceived(int customerId, string notification, string deviceId, string userName)
        {
            WriteEvent(76, customerId, notification, deviceId, userName);
        }

        /// <summary>
        /// {1} is the user and {2} the transition type, matching the parameter order. So (3, "bob",
        /// "Full") renders as "3/Transition from demo to live mode (Full) received from user
        /// 'bob'".
        /// </summary>
        [Event(77, Message = "{0}/Transition from demo to live mode ({2}) received from user '{1}'", Level = EventLevel.Informational)]
        public void TransitionFromDemoToLiveNotificationReceived(int customerId, string userName, string transitionType)
        {
            WriteEvent(77, customerId, userName, transitionType);
        }

        /// <summary>
        /// inProgress is shown inside quotes as 'True' or 'False'. Event 87 reports a failed
        /// attempt at the same update and adds the failure message.
        /// </summary>
        [Event(78, Message = "{0}/{1}: Synchronization status for device updated to '{2}'.", Level = EventLevel.Verbose)]
        public void SynchronizationStatusUpdated(int customerId, string deviceId, bool inProgress)
        {
            WriteEvent(78, customerId, deviceId, inProgress);
        }

        [Event(79, Message = "{0}/Stock optimization is cancelled for task '{1}'", Level = EventLevel.Informational)]
        public void StockOptimizationCancellationRequired(int customerId, string task)
        {
            WriteEvent(79, customerId, task);
        }

        [Event(80, Message = "{0}/Stock optimization is going to finish - no items filtered for calculation (task '{1}')", Level = EventLevel.Informational)]
        public void NoItemsFilteredForStockOptimization(int customerId, string task)
        {
            WriteEvent(80, customerId, task);
        }

        [Event(81, Message = "{0}/Force synchronization for device '{1}' by user '{2}' already called and is in progress.", Level = EventLevel.Verbose)]
        public void ForceSynchronizationCalled(int customerId, string deviceId, string userName)
        {
            WriteEvent(81, customerId, deviceId, userName);
        }

        /// <summary>
        /// The module list is a preformatted string and foundLocations an int count. ("M1,M2", 12)
        /// renders as "...rescannig modules: M1,M2 with 12 location(s)".
        /// </summary>
        [Event(82, Message = "Lantario Configuration: rescannig modules: {0} with {1} location(s)", Level = EventLevel.Informational)]
        public void LantarioConfigurationModulesRescan(string modules, int foundLocations)
        {
            WriteEvent(82, modules, foundLocations);
        }

        [Event(83, Message = "{0}/Stock optimization ({1} - {2}) completed with result: {3}", Level = EventLevel.Informational)]
        public void StockOptimizationCompletedWithResult(int customerId, string url, string input, string result)
        {
            WriteEvent(83, customerId, url, input, result);
        }

        /// <summary>
        /// Unlike Failure (id 1), this error event carries a customer id, and its template adds
        /// text around the message instead of printing it bare.
        /// </summary>
        [Event(84, Message = "{0}/Application failure with message: {1}.", Level = EventLevel.Error)]
        public void FailureWithCustomer(int customerId, string message)
        {
            WriteEvent(84, customerId, message);
        }

        [Event(85, Message = "{0}/Lantario Configuration update after rescan: change={1} for module '{2}' and location(s) '{3}'", Level = EventLevel.Informational)]
        public void LantarioConfigurationRescanChange(int customerId, string change, string module, string locations)
        {
            WriteEvent(85, customerId, change, module, locations);
        }

        [Event(86, Message = "{0}/Lantario Configuration module locations: module '{1}', location(s) '{2}'", Level = EventLevel.Informational)]
        public void LantarioModuleLocationsAfterRescan(int customerId, string module, string locations)
        {
            WriteEvent(86, customerId, module, locations);
        }

        [Event(87, Message = "{0}/{1}: Synchronization status update to '{2}' failed: {3}.", Level = EventLevel.Warning)]
        public void SynchronizationStatusUpdateFailed(int customerId, string deviceId, bool inProgress, string message)
        {
            WriteEvent(87, customerId, deviceId, inProgress, message);
        }

        [Event(88, Message = "{0}/Admin portal is not available for getting stream of document {1}.", Level = EventLevel.Warning)]
        public void AdminPortalNotAvailableForGettingDocumentStream(int customerId, string documentId)
        {
            WriteEvent(88, customerId, documentId);
        }

        [Event(89, Message = "{0}/Document {1} was not found on Admin portal.", Level = EventLevel.Warning)]
        public void AdminPortalDocumentNotFound(int customerId, string documentId)
        {
            WriteEvent(89, customerId, documentId);
        }

        /// <summary>
        /// This event and SignifiToolboxDrawersDiscovery write one preformatted configuration
        /// string, like AutoCribAutoLockerFXNewBoardDiscovery. Any structure in the text comes from
        /// the caller.
        /// </summary>
        [Event(90, Message = "Lista2023 Configuration: {0}", Level = EventLevel.Informational)]
        public void Lista2023NewBoardDiscovery(string configuration) { WriteEvent(90, configuration); }

        /// <summary>
        /// adapterType fills the "{1} storage module" slot. For example, (4, "Lista", "M3", "SD1")
        /// renders as "4/Removing of Lista storage module 'M3' from storage device 'SD1' (modules
        /// discovery)".
        /// </summary>
        [Event(91, Message = "{0}/Removing of {1} storage module '{2}' from storage device '{3}' (modules discovery)", Level = EventLevel.Informational)]
        public void StorageModuleRemoving(int customerId, string adapterType, string module, string storageDevice)
        {
            WriteEvent(91, customerId, adapterType, module, storageDevice);
        }

        /// <summary>
        /// This is the highest small id here, at 92. A new event needs an id not already used
        /// anywhere in the class, with 32001 also taken.
        /// </summary>
        [Event(92, Message = "Signifi Toolbox Configuration: {0}", Level = EventLevel.Informational)]
        public void SignifiToolboxDrawersDiscovery(string configuration) { WriteEvent(92, configuration); }
    }
}
