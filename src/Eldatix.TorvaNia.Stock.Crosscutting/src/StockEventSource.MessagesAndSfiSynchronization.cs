using System;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    /// <summary>
    /// This class defines activity tracking in the Stock project.
    /// </summary>
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        /// <summary>
        ///  Occurs when unable to check status of pick list because it does not exist.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="pickListId">Id of the pick list.</param>
        [Event(93, Message = "{0}/Unable to check status of pick list '{1}' because it does not exist.", Level = EventLevel.Warning)]
        public void UnableToCheckStatusOfPickList(int customerId, string pickListId)
        {
            // The id given to WriteEvent must equal the id in the Event attribute, and the
            // arguments must follow the method's parameter order. EventSource maps payload fields
            // by position, so a mismatch mislabels or breaks the event. Ids must also be unique
            // across the whole class.
            WriteEvent(93, customerId, pickListId);
        }

        /// <summary>
        ///  Occurs when Unable to update pick list because there is no defined item for the pick list.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="item">Number of item.</param>
        /// <param name="pickListId">Id of the pick list.</param>
        [Event(94, Message = "{0}/Unable to update pick list for item '{1}' because it does not exist for pick list '{2}'.", Level = EventLevel.Warning)]
        public void UnableToUpdatePickListItem(int customerId, string item, string pickListId)
        {
            // The argument order, item before pickListId, matches the Message, where {1} is the
            // item and {2} the pick list. Swapping them would swap the two in the text.
            WriteEvent(94, customerId, item, pickListId);
        }

        /// <summary>
        ///	Occurs when warning generated.
        /// </summary>
        /// <param name="message">The warning message.</param>
        [Event(95, Message = "{0}", Level = EventLevel.Warning)]
        public void Warning(string message)
        {
            // Message is just {0}, so any context must already be inside message.
            // Warning(Exception) builds it that way.
            WriteEvent(95, message);
        }

        /// <summary>
        /// Occurs when customer notification request received.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="userName">The user name.</param>
        [Event(96, Message = "Delete customer {0} notification receiver from user '{1}'", Level = EventLevel.Informational)]
        public void DeleteCustomerNotificationReceived(int customerId, string userName)
        {
            WriteEvent(96, customerId, userName);
        }

        /// <summary>
        /// Occurs when synchronization of changes was notified from Admin Portal.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronized from.</param>
        [Event(97, Message = "{0}/{1}: Synchronize changes notified from Admin Portal.", Level = EventLevel.Informational)]
        public void SynchronizeChangesNotifiedFromAdminPortal(int customerId, string deviceId)
        {
            WriteEvent(97, customerId, deviceId);
        }

        /// <summary>
        /// Occurs when Synchronize Changes Notification From Admin Portal Failed.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronized from.</param>
        /// <param name="exception">The exception.</param>
        [Event(98, Message = "{0}/{1}: Synchronize changes notification from Admin Portal handling failed: {2}.", Level = EventLevel.Warning)]
        public void SynchronizeChangesNotificationFromAdminPortalFailed(int customerId, string deviceId, string exception)
        {
            WriteEvent(98, customerId, deviceId, exception);
        }

        /// <summary>
        /// Synchronization of changes scheduled task
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronized from.</param>
        /// <param name="scheduledTo">The date.</param>
        /// <param name="existingScheduledTo">Existing scheduled datetime.</param>
        [Event(99, Message = "{0}/{1}: Synchronization of changes scheduled task to {2} (old schedule to : {3}).", Level = EventLevel.Verbose)]
        public void SynchronizationOfChangesScheduledTo(int customerId, string deviceId, string scheduledTo, string existingScheduledTo)
        {
            // scheduledTo and existingScheduledTo are strings already formatted by the caller, so
            // their date format is set by the caller. At Verbose level, the event is only recorded
            // when a listener enables Verbose.
            WriteEvent(99, customerId, deviceId, scheduledTo, existingScheduledTo);
        }

        /// <summary>
        /// Warns that synchronization of changes was already in progress, when a rescheduling was triggered.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier.</param>
        /// <param name="rescheduleIn">Time period from now when rescheduling is taking place.</param>
        [Event(100, Message = "{0}/{1}: Synchronization of changes already in progress, rescheduling in: {2}.", Level = EventLevel.Informational)]
        public void SynchronizeChangesFromAdminPortalRescheduled(int customerId, string deviceId, string rescheduleIn)
        {
            // rescheduleIn is a duration string already formatted by the caller and is written as
            // received.
            WriteEvent(100, customerId, deviceId, rescheduleIn);
        }

        /// <summary>
        /// Records the specified trace message on the Verbose level.
        /// </summary>
        /// <param name="message">The message.</param>
        [Event(101, Message = "{0}", Level = EventLevel.Verbose)]
        public void Verbose(string message)
        {
            // At Verbose level, the text is only recorded when a listener enables
            // EventLevel.Verbose. The message string is still built by the caller either way.
            WriteEvent(101, message);
        }

        /// <summary>
        /// Records the specified trace message on the Informational level.
        /// </summary>
        /// <param name="message">The message.</param>
        [Event(102, Message = "{0}", Level = EventLevel.Informational)]
        public void Info(string message)
        {
            // This records free text at Informational level. As with Verbose and Warning, all
            // context has to be in message.
            WriteEvent(102, message);
        }

        /// <summary>
        /// Logs successful discovery of Ahno Smart Lock drawer configration
        /// </summary>
        /// <param name="customerId">Customer identifier</param>
        /// <param name="configuration">Discovered configuration</param>
        [Event(103, Message = "{0}: Ahno Smart Lock Configuration: {1}", Level = EventLevel.Informational)]
        public void AhnoSmartLockDrawersDiscovery(int customerId, string configuration)
        {
            // configuration is a string already formatted by the caller and is written as
            // received.
            WriteEvent(103, customerId, configuration);
        }

        /// <summary>
        /// Occurs when position information could not be fetched.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="assignment">The assignment that has been added/updated.</param>
        [NonEvent]
        public void UnableToFindPositionInfoForStockLocationAssignment(int customerId, IItemLocationAssignment assignment)
        {
            // The assignment is rendered through its own ToString. A null assignment gives a null
            // string instead of throwing.
            UnableToFindPositionInfoForStockLocationAssignment(customerId, assignment?.ToString());
        }

        /// <summary>
        /// Occurs when update of location fails.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="location">Location that could not be saved.</param>
        /// <param name="assignment">The assignment that has been added/updated.</param>
        /// <param name="exception">Exception thrown during logic execution.</param>
        [NonEvent]
        public void UpdateOfStockLocationFromTrajectoryFailed(int customerId, IStockLocation location, IItemLocationAssignment assignment, Exception exception)
        {
            // Only the exception's Message is written, without its type or stack trace, whereas
            // RemovingStorageDeviceFromTrajectoryFailed writes ToString. Each of the three objects
            // may be null and then becomes a null string argument.
            UpdateOfStockLocationFromTrajectoryFailed(customerId, location?.ToString(), assignment?.ToString(), exception?.Message);
        }

        /// <summary>
        /// Web request failed.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="address">The address.</param>
        /// <param name="exception">The exception.</param>
        [NonEvent]
        public void WebRequestFailure(int customerId, string userName, string address, Exception exception)
        {
            // Only the exception's Message is written. userName and address go through as given.
            this.WebRequestFailure(customerId, userName, address, exception?.Message);
        }

        /// <summary>
        /// Occurs when removing storage device from trajectory fails.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="storageDevice">The storage device that is to be shown.</param>
        /// <param name="exception">Exception thrown during logic execution.</param>
        [NonEvent]
        public void RemovingStorageDeviceFromTrajectoryFailed(int customerId, StorageDevice storageDevice, Exception exception)
        {
            // ToString on the exception keeps its type, message and stack trace in the payload.
            RemovingStorageDeviceFromTrajectoryFailed(customerId, storageDevice?.ToString(), exception?.ToString());
        }

        /// <summary>
        /// Occurs when unable to download stream for the specified document.
        /// </summary>
        /// <param name="document">The specified document.</param>
        [NonEvent]
        public void StreamForTheDocumentCannotBeDownloaded(Document document)
        {
            // A null document is passed on as a null string instead of throwing.
            StreamForTheDocumentCannotBeDownloaded(document?.ToString());
        }

        /// <summary>
        /// Occurs when usage costs of automatically scrapped item has been reverted.
        /// </summary>
        /// <param name="instance">The instance, whose usage costs had been reverted.</param>
        [NonEvent]
        public void UsageCostsOfAutomaticallyScrappedItemHasBeenReverted(SerializedItemInstance instance)
        {
            UsageCostsOfAutomaticallyScrappedItemHasBeenReverted(instance?.ToString());
        }

        /// <summary>
        /// Unable to find pick for canceling auto scrapped usage costs.
        /// </summary>
        /// <param name="instance">The instance.</param>
        [NonEvent]
        public void UnableToFindPickForCancelingAutoScrappedUsageCost(SerializedItemInstance instance)
        {
            UnableToFindPickForCancelingAutoScrappedUsageCost(instance?.ToString());
        }

        /// <summary>
        /// This turns the module array into one comma-separated string, because EventSource
        /// payloads take primitives and strings, not string[]. It must stay [NonEvent] for the same
        /// reason.
        /// </summary>
        [NonEvent]
        public void LantarioConfigurationNewDataForModules(string[] modules)
        {
            // modules must not be null, since string.Join throws ArgumentNullException on a null
            // array. An empty array logs an empty string, and null entries become empty text
            // between separators. For example, { "M1", "M2" } gives "M1, M2".
            LantarioConfigurationNewDataForModules(string.Join(", ", modules));
        }

        [NonEvent]
        public void LantarioConfigurationModulesRescan(string[] modules, int foundLocations)
        {
            // modules follows the same rule as the overload above, and foundLocations is passed on
            // unchanged.
            LantarioConfigurationModulesRescan(string.Join(", ", modules), foundLocations);
        }

        /// <summary>
        /// This overload flattens the location and three code sets into strings, because event
        /// payloads cannot hold these types.
        /// </summary>
        [NonEvent]
        public void ConfigurationServiceUpdatedCodesForLocation(string module, IStockLocation stockLocation, ICodeEntity[] added, ICodeEntity[] removed, ICodeEntity[] existing)
        {
            // Each of added, removed and existing must be non-null and hold no null elements.
            // Select throws on a null array, and x.Code throws on a null element. An empty array
            // logs an empty string. For example, added codes "A1" and "B2" give "A1, B2". Only
            // stockLocation may be null; it is passed on as a null string.
            ConfigurationServiceUpdatedCodesForLocation(module, stockLocation?.ToString(), string.Join(", ", added.Select(x => x.Code)), string.Join(", ", removed.Select(x => x.Code)), string.Join(", ", existing.Select(x => x.Code)));
        }

        /// <summary>
        /// This is the module counterpart of the location overload above, with the same conversion
        /// into strings.
        /// </summary>
        [NonEvent]
        public void ConfigurationServiceUpdatedCodesForModule(StorageModule storageModule, ICodeEntity[] added, ICodeEntity[] removed, ICodeEntity[] existing)
        {
            // The same array rules as the location overload apply: no null arrays and no null
            // elements. storageModule alone is null-tolerant.
            ConfigurationServiceUpdatedCodesForModule(storageModule?.ToString(), string.Join(", ", added.Select(x => x.Code)), string.Join(", ", removed.Select(x => x.Code)), string.Join(", ", existing.Select(x => x.Code)));
        }

        /// <summary>
        /// This must stay [NonEvent]. EventSource treats every public method as an event unless
        /// told otherwise, and an Exception parameter cannot be an event payload, so the manifest
        /// for the whole source could not be built.
        /// </summary>
        [NonEvent]
        public void Failure(Exception exception)
        {
            int customerId;
            // Customer and user come from Thread.CurrentPrincipal of the calling thread, not from
            // the exception. The bool result of TryGetCustomerId is not checked, so the message
            // carries whatever value the out parameter holds afterwards.
            Thread.CurrentPrincipal.TryGetCustomerId(out customerId);
            var userName = Thread.CurrentPrincipal.GetUserName();
            // The interpolated argument is a string, so this resolves to the string overload of
            // Failure, not back into this method. The text has the shape customer/user:exception.
            // For customer 42 and user "operator" it reads
            // "42/operator:System.InvalidOperationException: ...", and the exception's ToString
            // adds its type, message and stack trace.
            Failure($"{customerId}/{userName}:{exception}");
        }

        /// <summary>
        /// Here the caller supplies the customer id, so no principal lookup happens. The exception
        /// is written through ToString, with its stack trace, and a null exception passes on a null
        /// string.
        /// </summary>
        [NonEvent]
        public void Failure(int customerId, Exception exception) => FailureWithCustomer(customerId, exception?.ToString());

        /// <summary>
        /// ToString keeps the exception type, message and stack trace in the payload. deviceId is
        /// passed on unchanged.
        /// </summary>
        [NonEvent]
        public void ConfirmationOfDeviceLockStatusFailed(string deviceId, Exception exception) => ConfirmationOfDeviceLockStatusFailed(deviceId, exception?.ToString());

        [NonEvent]
        public void Warning(Exception exception)
        {
            // This is the same principal lookup as Failure(Exception), and here too the lookup
            // result is not checked.
            int customerId;
            Thread.CurrentPrincipal.TryGetCustomerId(out customerId);
            var userName = Thread.CurrentPrincipal.GetUserName();
            // The string argument resolves to Warning(string), event 95, which writes the text as
            // its only payload. The result has the same customer/user:exception shape as Failure,
            // e.g. "42/operator:System.TimeoutException: ...".
            Warning($"{customerId}/{userName}:{exception}");
        }

        /// <summary>
        /// Synchronization failed. The connection to the Admin Portal cannot be established.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2000, Message = "{0}/{1}: Synchronization failed. The connection to the AP cannot be established.", Level = EventLevel.Warning, Task = Tasks.SynchronizationFromStockToAp)]
        public void CannotConnectFromSfiToAp(int customerId, string deviceId)
        {
            // Task groups this event and the sync events that follow under
            // SynchronizationFromStockToAp, so a listener can filter the whole sync trace by task.
            WriteEvent(2000, customerId, deviceId);
        }

        /// <summary>
        /// Record start of synchronization with AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="retryCounter">The retry counter.</param>
        [Event(2002, Message = "{0}: Synchronizing device id = {1}. Retry counter = {2}", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SynchronizingDevice(int customerId, string deviceId, int retryCounter)
        {
            // retryCounter is written as given. Together with NextSynchronizationScheduledAt
            // (2035) and SynchronizationStoppedRetryLimitExceeded (2037), it lets a trace follow
            // one device's retries.
            WriteEvent(2002, customerId, deviceId, retryCounter);
        }

        /// <summary>
        /// Record end of synchronization with AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2003, Message = "{0}: Finished synchronization device id = {1}.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void DeviceSynchronized(int customerId, string deviceId)
        {
            this.WriteEvent(2003, customerId, deviceId);
        }

        /// <summary>
        /// Logs successful SFI download attempt.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2004, Message = "{0}/Device {1} downloaded.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiDeviceDownloaded(int customerId, string deviceId)
        {
            this.WriteEvent(2004, customerId, deviceId);
        }

        /// <summary>
        /// Record start of download of stocks.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2005, Message = "{0}/{1}: Downloading stocks", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiDownloadingStocks(int customerId, string deviceId)
        {
            this.WriteEvent(2005, customerId, deviceId);
        }

        /// <summary>
        /// Record start of download of storage devices.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2006, Message = "{0}/{1}: Downloading storage devices", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiDownloadingStorageDevices(int customerId, string deviceId)
        {
            this.WriteEvent(2006, customerId, deviceId);
        }

        /// <summary>
        /// Record start of download of item-device assignments.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2007, Message = "{0}/{1}: Downloading item-device assignments", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiDownloadingItemDeviceAssignments(int customerId, string deviceId)
        {
            this.WriteEvent(2007, customerId, deviceId);
        }

        /// <summary>
        /// Record start of download of items.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2008, Message = "{0}/{1}: Downloading items", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiDownloadingItems(int customerId, string deviceId)
        {
            this.WriteEvent(2008, customerId, deviceId);
        }

        /// <summary>
        /// Record start of download of stock locations.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2009, Message = "{0}/{1}: Downloading stock locations", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiDownloadingStockLocations(int customerId, string deviceId)
        {
            this.WriteEvent(2009, customerId, deviceId);
        }

        /// <summary>
        /// Record start of download of item-location assignments.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2010, Message = "{0}/{1}: Downloading item-location assignments", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiDownloadingItemLocationAssignments(int customerId, string deviceId)
        {
            this.WriteEvent(2010, customerId, deviceId);
        }

        /// <summary>
        /// Record start of download of central stocks.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2011, Message = "{0}/{1}: Downloading central stocks", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiDownloadingCentralStocks(int customerId, string deviceId)
        {
            this.WriteEvent(2011, customerId, deviceId);
        }

        /// <summary>
        /// Record start of download of cost allocation codes.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2012, Message = "{0}/{1}: Downloading cost allocations", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiDownloadingCostAllocations(int customerId, string deviceId)
        {
            this.WriteEvent(2012, customerId, deviceId);
        }

        /// <summary>
        /// Record end of download of entities.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2013, Message = "{0}/{1}: Entities download completed", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiAllEntitiesDownloaded(int customerId, string deviceId)
        {
            // This marks the end of the download phase. SfiAllEntitiesImported (2023) marks the
            // end of the import phase that comes after it.
            this.WriteEvent(2013, customerId, deviceId);
        }

        /// <summary>
        /// Record number of stocks downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        /// <param name="aclCount">The ACL count.</param>
        [Event(2015, Message = "{0}/{1}: {2} changed stock(s) with {3} permission(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void StocksSynchronized(int customerId, string deviceId, int count, int aclCount)
        {
            // count and aclCount are separate values. For example, 3 stocks with 5 permissions log
            // as "3 changed stock(s) with 5 permission(s) synchronized from AP."
            this.WriteEvent(2015, customerId, deviceId, count, aclCount);
        }

        /// <summary>
        /// Record number of devices downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        /// <param name="aclCount">The ACL count.</param>
        [Event(2016, Message = "{0}/{1}: {2} changed device(s) with {3} permission(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void DevicesSynchronized(int customerId, string deviceId, int count, int aclCount)
        {
            this.WriteEvent(2016, customerId, deviceId, count, aclCount);
        }

        /// <summary>
        /// Record number of storage devices downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        /// <param name="aclCount">The ACL count.</param>
        [Event(2017, Message = "{0}/{1}: {2} changed storage device(s) with {3} permission(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void StorageDevicesSynchronized(int customerId, string deviceId, int count, int aclCount)
        {
            this.WriteEvent(2017, customerId, deviceId, count, aclCount);
        }

        /// <summary>
        /// Record number of items downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        /// <param name="aclCount">The ACL count.</param>
        [Event(2018, Message = "{0}/{1}: {2} changed item(s) with {3} permission(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void ItemsSynchronized(int customerId, string deviceId, int count, int aclCount)
        {
            this.WriteEvent(2018, customerId, deviceId, count, aclCount);
        }

        /// <summary>
        /// Record number of item-device downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2019, Message = "{0}/{1}: {2} changed item-device assignment(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void ItemDeviceAssignmentsSynchronized(int customerId, string deviceId, int count)
        {
            // This event has no permission count, unlike the stock, device, storage device and
            // item events.
            this.WriteEvent(2019, customerId, deviceId, count);
        }

        /// <summary>
        /// Record number of stock locations downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2020, Message = "{0}/{1}: {2} changed stock location(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void StockLocationsSynchronized(int customerId, string deviceId, int count)
        {
            this.WriteEvent(2020, customerId, deviceId, count);
        }

        /// <summary>
        /// Record number of item-locations downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2021, Message = "{0}/{1}: {2} changed item-location assignment(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void ItemLocationAssignmentsSynchronized(int customerId, string deviceId, int count)
        {
            this.WriteEvent(2021, customerId, deviceId, count);
        }

        /// <summary>
        /// Record end of entities import.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2023, Message = "{0}/{1}: Entities import completed", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SfiAllEntitiesImported(int customerId, string deviceId)
        {
            WriteEvent(2023, customerId, deviceId);
        }

        /// <summary>
        /// Record update of entity changed in AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="id">Identifier of updated entity.</param>
        [Event(2024, Message = "{0}/{1}: [Updating] entity {2}", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void UpdatingEntity(int customerId, string deviceId, string id)
        {
            // The id is the entity identifier as text. The Updating, Adding and Deleting events
            // share one shape and differ only in the verb in Message.
            WriteEvent(2024, customerId, deviceId, id);
        }

        /// <summary>
        /// Record added entity downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="id">Identifier of downloaded entity.</param>
        [Event(2025, Message = "{0}/{1}: [Adding] entity {2}", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void AddingEntity(int customerId, string deviceId, string id)
        {
            WriteEvent(2025, customerId, deviceId, id);
        }

        /// <summary>
        /// Record deleting entity downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="id">Identifier of downloaded entity.</param>
        [Event(2026, Message = "{0}/{1}: [Deleting] entity {2}", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void DeletingEntity(int customerId, string deviceId, string id)
        {
            WriteEvent(2026, customerId, deviceId, id);
        }

        /// <summary>
        /// Record start of synchronization.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2027, Message = "{0}/{1}: Synchronization of ShopFloorInterface events started.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SynchronizingEvents(int customerId, string deviceId)
        {
            WriteEvent(2027, customerId, deviceId);
        }

        /// <summary>
        /// Record start of synchronization of quantities.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2028, Message = "{0}/{1}: Synchronizing quantities", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SynchronizingQuantities(int customerId, string deviceId)
        {
            WriteEvent(2028, customerId, deviceId);
        }

        /// <summary>
        /// Record start of synchronization of device information.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2029, Message = "{0}/{1}: Synchronizing device information", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SynchronizingDeviceInformation(int customerId, string deviceId)
        {
            WriteEvent(2029, customerId, deviceId);
        }

        /// <summary>
        /// Record sync time range received from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="from">Sync from time.</param>
        /// <param name="to">Sync to time.</param>
        [Event(2030, Message = "{0}/{1}: Synchronization requested in time range from {2} to {3}.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SynchronizationRequestedFromTimeRange(int customerId, string deviceId, string from, string to)
        {
            // from and to are strings already formatted by the caller, and the range is written as
            // received.
            WriteEvent(2030, customerId, deviceId, from, to);
        }

        /// <summary>
        /// Record identifier of synchronization data prepared by AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="blobId">Blob identifier.</param>
        [Event(2031, Message = "{0}/{1}: Synchronization data prepared by AP accessible with id = {2}.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SynchronizationDataPrepared(int customerId, string deviceId, string blobId)
        {
            WriteEvent(2031, customerId, deviceId, blobId);
        }

        /// <summary>
        /// Record number of cost allocation definitions downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2032, Message = "{0}/{1}: {2} changed CA definition(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void CostAllocationDefinitionsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2032, customerId, deviceId, count);
        }

        /// <summary>
        /// Record number of cost allocation levels downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2033, Message = "{0}/{1}: {2} changed CA level(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void CostAllocationLevelsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2033, customerId, deviceId, count);
        }

        /// <summary>
        /// Record number of cost allocation instances downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2034, Message = "{0}/{1}: {2} changed CA unit(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void CostAllocationInstancesSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2034, customerId, deviceId, count);
        }

        /// <summary>
        /// Record scheduling of next synchronization.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="dateTime">Scheduled time of next synchronization.</param>
        /// <param name="retryCounter">Retry counter.</param>
        [Event(2035, Message = "{0}/{1}: Next synchronization scheduled at {2}. Retry counter = {3}", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void NextSynchronizationScheduledAt(int customerId, string deviceId, string dateTime, int retryCounter)
        {
            // dateTime is a string already formatted by the caller. retryCounter appears in the
            // text as "Retry counter = n", matching SynchronizingDevice (2002).
            WriteEvent(2035, customerId, deviceId, dateTime, retryCounter);
        }

        /// <summary>
        /// Warn that synchronization for specified device failed.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2036, Message = "{0}: Device synchronization failed. device id = {1}.", Level = EventLevel.Warning, Task = Tasks.SynchronizationFromStockToAp)]
        public void DeviceSynchronizationFailed(int customerId, string deviceId)
        {
            // At Warning level, this records one failed run.
            // SynchronizationStoppedRetryLimitExceeded (2037) records when retries end.
            WriteEvent(2036, customerId, deviceId);
        }

        /// <summary>
        /// Warn that synchronization was stopped on retry limit exceeded.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2037, Message = "{0}/Synchronization stopped. Retry limit exceeded. device id = {1}.", Level = EventLevel.Warning, Task=Tasks.SynchronizationFromStockToAp)]
        public void SynchronizationStoppedRetryLimitExceeded(int customerId, string deviceId)
        {
            WriteEvent(2037, customerId, deviceId);
        }

        /// <summary>
        /// Record number of storage modules downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2038, Message = "{0}/{1}: {2} changed storage module(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void StorageModulesSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2038, customerId, deviceId, count);
        }

        /// <summary>
        /// Record number of item actions downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2039, Message = "{0}/{1}: {2} item action(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void ItemActionsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2039, customerId, deviceId, count);
        }

        /// <summary>
        /// Record number of item action lists downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        /// <param name="aclCount">The acl count.</param>
        [Event(2040, Message = "{0}/{1}: {2} item action list(s) with {3} permission(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void ItemActionListsSynchronized(int customerId, string deviceId, int count, int aclCount)
        {
            WriteEvent(2040, customerId, deviceId, count, aclCount);
        }

        /// <summary>
        /// Record number of users downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2050, Message = "{0}/{1}: {2} changed user(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void UsersSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2050, customerId, deviceId, count);
        }

        /// <summary>
        /// Record number of user groups downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2051, Message = "{0}/{1}: {2} changed user group(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void UserGroupsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2051, customerId, deviceId, count);
        }

        /// <summary>
        /// Record number of permissions downloaded from AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        [Event(2052, Message = "{0}/{1}: {2} changed permissions(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void PermissionsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2052, customerId, deviceId, count);
        }

        /// <summary>
        /// Record number of events uploaded to AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="synchronizedCount">Number of events successfully synchronized (to log).</param>
        /// <param name="type">Type of events</param>
        /// <param name="deletedCount">Number of events deleted from SFI.</param>
        /// <param name="keptCount">Number of events kept on SFI.</param>
        [Event(2053, Message = "{0}/{1}: {2} events '{3}' synchronized to AP, {4} deleted from SFI, and {5} kept.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void EventsSynchronized(int customerId, string deviceId, int synchronizedCount, string type, int deletedCount, int keptCount)
        {
            // The six payload values follow Message order. For example, 10 events of type "Pick",
            // 8 deleted and 2 kept read "10 events 'Pick' synchronized to AP, 8 deleted from SFI,
            // and 2 kept." Nothing here checks that deleted plus kept equals synchronized.
            WriteEvent(2053, customerId, deviceId, synchronizedCount, type, deletedCount, keptCount);
        }

        /// <summary>
        /// Record number of quantities uploaded to AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        /// <param name="totalCount">Total count.</param>
        [Event(2054, Message = "{0}/{1}: {2}/{3} quantities from SFI synchronized to AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void QuantitiesSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            // The event writes count out of totalCount. For example, 40 and 50 give "40/50
            // quantities from SFI synchronized to AP." Nothing here checks that count does not
            // exceed totalCount.
            WriteEvent(2054, customerId, deviceId, count, totalCount);
        }

        /// <summary>
        /// Record number of daily use item device assignments uploaded to AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        /// <param name="totalCount">Total count.</param>
        [Event(2055, Message = "{0}/{1}: {2}/{3} item device assignments from SFI synchronized to AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void DailyUseItemDeviceAssignmentsSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2055, customerId, deviceId, count, totalCount);
        }

        /// <summary>
        /// Record number of daily use item-location assignments uploaded to AP.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        /// <param name="count">The count.</param>
        /// <param name="totalCount">Total count.</param>
        [Event(2056, Message = "{0}/{1}: {2}/{3} item location assignments from SFI synchronized to AP.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void DailyUseItemLocationAssignmentdSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2056, customerId, deviceId, count, totalCount);
        }

        /// <summary>
        /// Record the start of the upload.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2057, Message = "{0}/{1}: Upload of ShopFloorInterface domain changes started.")]
        public void UploadStartedForDevice(int customerId, string deviceId)
        {
            // No Level or Task is set, unlike the surrounding sync events, so this event is not
            // grouped under SynchronizationFromStockToAp.
            WriteEvent(2057, customerId, deviceId);
        }

        /// <summary>
        /// Record the start of the download.
        /// </summary>
        /// <param name="customerId">Customer identifier.</param>
        /// <param name="deviceId">Device identifier synchronization from.</param>
        [Event(2058, Message = "{0}/{1}: Download of AdminPortal domain changes started.")]
        public void DownloadStartedForDevice(int customerId, string deviceId)
        {
            // Like the upload start event, this one carries no Level or Task.
            WriteEvent(2058, customerId, deviceId);
        }

        /// <summary>
        /// Record possible data inconsistency (synchronized quantity does not have existing assignment in AP).
        /// </summary>
        /// <param name="quantity">The quantity without existing assignment.</param>
        [Event(2059, Message = "Synchronized quantity {0} from SFI does not have existing assignment on AP.", Level=EventLevel.Warning, Task = Tasks.SynchronizationFromStockToAp)]
        public void SynchronizedQuantityDoesNotHaveExistingAssignment(string quantity)
        {
            // The payload has no customer or device id, so quantity must identify the record on
            // its own.
            WriteEvent(2059, quantity);
        }

        /// <summary>
        /// Log synchronization activation.
        /// </summary>
        /// <param name="delay">The delay in minutes.</param>
        [Event(2061, Message = "Synchronizing cloud devices, the first synchronization postponed by {0} minutes.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SynchronizingCloudDevices(int delay)
        {
            // delay is in minutes according to the Message. For example, 5 logs "the first
            // synchronization postponed by 5 minutes."
            WriteEvent(2061, delay);
        }

        /// <summary>
        /// Occurs when synchronization of a customer is under progress..
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        [Event(2062, Message = "Synchronizing customer {0}.", Level = EventLevel.Informational, Task = Tasks.SynchronizationFromStockToAp)]
        public void SynchronizingCustomer(int customerId)
        {
            // This is a customer-level event with no device id, unlike the per-device sync events.
            WriteEvent(2062, customerId);
        }
    }
}
