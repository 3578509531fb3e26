/*
 * Declares the synchronization, demo-to-live, customer-deletion, scheduling and missing-reference
 * diagnostic events of the StockEventSource EventSource. Each [Event] method passes its arguments
 * to WriteEvent under the same numeric ID its attribute declares, and the EventSource runtime
 * fills the Message template by parameter position. The [NonEvent] methods near the end turn
 * DateTimeOffset, TimeSpan, Exception and ItemLocationQuantity values into strings, then call
 * overloads of the same name that take those strings, so callers can pass rich values while the
 * events carry only serializable types. The class keeps no state of its own: each call is
 * independent, and WriteEvent drops the event unless a listener has enabled the source at that
 * event's level.
 */
using System;
using System.Diagnostics.Tracing;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        #region [ Events from C25 ]

        /// <summary>
        /// The ID in the attribute must equal the first WriteEvent argument below, and it must be
        /// unique across the whole partial StockEventSource class, because the EventSource manifest
        /// is built from these attributes and method signatures. Placeholders refer to parameters
        /// by position, so {0} is customerId, {1} is deviceId and {2} is count.
        /// </summary>
        [Event(2142, Message = "{0}/{1}: {2} changed pick list user group relation(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PickListUserGroupRelationsSynchronized(int customerId, string deviceId, int count)
        {
            // Arguments are passed in the same order and with the same types as the method
            // parameters, because EventSource maps payload fields to parameters by position;
            // reordering either side would mislabel fields in listeners.
            WriteEvent(2142, customerId, deviceId, count);
        }

        /// <summary>
        /// The template shows count over totalCount and puts skipped, the fourth parameter, in
        /// brackets. For example, customerId=5, deviceId="A", count=8, skipped=2 and totalCount=10
        /// render as "5/A: 8/10 picks from SFI synchronized to AP (skipped=2).".
        /// </summary>
        [Event(2143, Message = "{0}/{1}: {2}/{4} picks from SFI synchronized to AP (skipped={3}).", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PicksSynchronized(int customerId, string deviceId, int count, int skipped, int totalCount)
        {
            // All five payload values are written even though the message reorders them, so
            // structured listeners receive count, skipped and totalCount as separate fields, in
            // parameter order.
            WriteEvent(2143, customerId, deviceId, count, skipped, totalCount);
        }

        /// <summary>
        /// Same layout as the pick event above, but it counts pick cost allocations, so listeners
        /// can tell the two apart by ID 2144 rather than by parsing the message text.
        /// </summary>
        [Event(2144, Message = "{0}/{1}: {2}/{4} pick cost allocations from SFI synchronized to AP (skipped={3}).", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PickCostAllocationsSynchronized(int customerId, string deviceId, int count, int skipped, int totalCount)
        {
            WriteEvent(2144, customerId, deviceId, count, skipped, totalCount);
        }

        /// <summary>
        /// This overload takes the time range as two preformatted strings and is the actual event.
        /// The [NonEvent] overload further down has the same name and takes DateTimeOffset values,
        /// converts them, and ends up here.
        /// </summary>
        [Event(2145, Message = "{0}/{1}: Pick lists synchronization requested in time range from {2} to {3}.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PickListsSynchronizationRequestedFromTimeRange(int customerId, string deviceId, string from, string to)
        {
            // from and to are logged exactly as received, so their format depends entirely on the
            // caller or on the DateTimeOffset overload that formats them.
            WriteEvent(2145, customerId, deviceId, from, to);
        }

        /// <summary>
        /// The blobId logged here is the same identifier the deletion event 2148 logs, so the two
        /// entries can be matched to follow one piece of prepared data from creation to removal.
        /// </summary>
        [Event(2146, Message = "{0}/{1}: Pick lists synchronization data prepared by AP accessible with id = {2}.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PickListsSynchronizationDataPrepared(int customerId, string deviceId, string blobId)
        {
            WriteEvent(2146, customerId, deviceId, blobId);
        }

        /// <summary>
        /// length is a long, so extracted content longer than int.MaxValue characters is still
        /// reported without overflow.
        /// </summary>
        [Event(2147, Message = "{0}/{1}: Pick lists synchronization data downloaded and extracted to total length of {2} characters.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PickListsSynchronizationDataDownloaded(int customerId, string deviceId, long length)
        {
            // The long argument is forwarded unchanged, so the payload field keeps its 64-bit type
            // in the manifest.
            WriteEvent(2147, customerId, deviceId, length);
        }

        [Event(2148, Message = "{0}/{1}: Pick lists synchronization data from AP with id = {2} successfully deleted.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PickListsSynchronizationDataDeleted(int customerId, string deviceId, string blobId)
        {
            WriteEvent(2148, customerId, deviceId, blobId);
        }

        /// <summary>
        /// This event has only customerId and deviceId as payload, so it can mark the start of an
        /// upload without any counts.
        /// </summary>
        [Event(2149, Message = "{0}/{1}: Upload of the picks started", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PicksUploadStarted(int customerId, string deviceId)
        {
            WriteEvent(2149, customerId, deviceId);
        }

        /// <summary>
        /// Logged at Verbose, so it is emitted only when a listener enables Verbose or a
        /// lower-priority level; Informational-only listeners never see these three counts.
        /// </summary>
        [Event(2150, Message = "{0}/{1}: Picks for upload prepared - '{2}' of picks, '{3}' of pick cost allocations, '{4}' of returned quantities.'",  Level = EventLevel.Verbose,
             Task = Tasks.Synchronization)]
        public void PicksForUploadPrepared(int customerId, string deviceId, int picksNumber, int pickCostAllocationNumber, int returnedQuantities)
        {
            // picksNumber, pickCostAllocationNumber and returnedQuantities fill {2}, {3} and {4}
            // in that order.
            WriteEvent(2150, customerId, deviceId, picksNumber, pickCostAllocationNumber, returnedQuantities);
        }

        /// <summary>
        /// Verbose marker with no counts. It fires after the upload data storage has been prepared.
        /// </summary>
        [Event(2151, Message = "{0}/{1}: Data storage with synchronized picks prepared.", Level = EventLevel.Verbose, 
            Task = Tasks.Synchronization)]
        public void PickDataStoragePrepared(int customerId, string deviceId)
        {
            WriteEvent(2151, customerId, deviceId);
        }

        /// <summary>
        /// Unlike the pick events, this one has no skipped count: {2}/{3} is simply count out of
        /// totalCount, for example 3/4 when one view was not synchronized.
        /// </summary>
        [Event(2152, Message = "{0}/{1}: {2}/{3} user view from SFI synchronized to AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void UserViewsSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2152, customerId, deviceId, count, totalCount);
        }

        [Event(2153, Message = "{0}/{1}: Download of the policies started.", Level = EventLevel.Verbose, Task = Tasks.Synchronization)]
        public void PoliciesDownloadStarted(int customerId, string deviceId)
        {
            WriteEvent(2153, customerId, deviceId);
        }

        /// <summary>
        /// time is a preformatted string, so the duration format depends on the caller, for example
        /// a TimeSpan rendered as "00:00:02.5000000".
        /// </summary>
        [Event(2154, Message = "{0}/{1}: Policies synchronization completed in {2}.", Level = EventLevel.Verbose, Task = Tasks.Synchronization)]
        public void PoliciesSynchronizationCompleted(int customerId, string deviceId, string time)
        {
            WriteEvent(2154, customerId, deviceId, time);
        }

        /// <summary>
        /// Informational, while the start and completion events for policies are Verbose, so a
        /// listener at Informational sees the downloaded count but not the surrounding markers.
        /// </summary>
        [Event(2155, Message = "{0}/{1}: '{2}' policies were downloaded from the Admin Portal.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PoliciesDownloadedFromAdminPortal(int customerId, string deviceId, int count)
        {
            WriteEvent(2155, customerId, deviceId, count);
        }

        /// <summary>
        /// exception is a string, so callers must format the exception themselves, and the full
        /// text, including any stack trace, ends up in the message.
        /// </summary>
        [Event(2156, Message = "{0}/{1}: Download of the policies from Admin Portal failed: {2}", Level = EventLevel.Warning, Task = Tasks.Synchronization)]
        public void PoliciesDownloadedFailed(int customerId, string deviceId, string exception)
        {
            WriteEvent(2156, customerId, deviceId, exception);
        }

        /// <summary>
        /// Logged at Warning, so a listener on warnings only still sees it together with the policy
        /// name that failed.
        /// </summary>
        [Event(2157, Message = "{0}/{1}: Storing of the policy '{2}' failed: {3}", Level = EventLevel.Warning, 
            Task = Tasks.Synchronization)]
        public void StoringOfThePolicyFailed(int customerId, string deviceId, string policyName, string exception)
        {
            WriteEvent(2157, customerId, deviceId, policyName, exception);
        }

        [Event(2158, Message = "{0}/{1}: Removing of the policy '{2}' failed: {3}", Level = EventLevel.Warning, Task = Tasks.Synchronization)]
        public void RemovingOfThePolicyFailed(int customerId, string deviceId, string policyName, string exception)
        {
            WriteEvent(2158, customerId, deviceId, policyName, exception);
        }

        [Event(2159, Message = "{0}/{1}: Policy '{2}' stored to / updated in the storage.", Level = EventLevel.Verbose, Task = Tasks.Synchronization)]
        public void PolicyStoredInTheStorage(int customerId, string deviceId, string policyName)
        {
            WriteEvent(2159, customerId, deviceId, policyName);
        }

        [Event(2160, Message = "{0}/{1}: Policy '{2}' removed from the storage.", Level = EventLevel.Verbose, Task = Tasks.Synchronization)]
        public void PolicyRemovedFromTheStorage(int customerId, string deviceId, string policyName)
        {
            WriteEvent(2160, customerId, deviceId, policyName);
        }

        /// <summary>
        /// The template does not begin with the "{0}/{1}:" prefix that other events use; instead it
        /// quotes the customer/device pair inside the sentence.
        /// </summary>
        [Event(2162, Message = "Device '{0}/{1}' cannot be found on AP. Upload of device information cannot be completed.", Level = EventLevel.Warning, Task = Tasks.Synchronization)]
        public void DeviceNotFoundOnAPDeviceInformationCannotBeUploaded(int customerId, string deviceId)
        {
            WriteEvent(2162, customerId, deviceId);
        }

        /// <summary>
        /// Events 2163, 2164 and 2165 set no Task, so a listener filtering on Tasks.Synchronization
        /// will not receive them.
        /// </summary>
        [Event(2163, Message = "Demo to live transition started for customer {0}.", Level = EventLevel.Informational)]
        public void DemoToLiveTransitionStarted(int customerId)
        {
            WriteEvent(2163, customerId);
        }

        /// <summary>
        /// time is a preformatted string that the caller supplies, just as in the policies
        /// completion event.
        /// </summary>
        [Event(2164, Message = "Demo to live transition completed for customer {0} in {1}.", Level = EventLevel.Informational)]
        public void DemoToLiveTransitionCompleted(int customerId, string time)
        {
            WriteEvent(2164, customerId, time);
        }

        /// <summary>
        /// Here the second parameter is a count and the third an entity name, for example
        /// customerId=7, count=12, entity="Item" renders "7: Demo to live 12 entities 'Item'
        /// deleted.".
        /// </summary>
        [Event(2165, Message = "{0}: Demo to live {1} entities '{2}' deleted.", Level = EventLevel.Informational)]
        public void DemoToLiveTransitionEntityDeleted(int customerId, int count, string entity)
        {
            WriteEvent(2165, customerId, count, entity);
        }

        /// <summary>
        /// deviceId appears in brackets after the customer prefix, not in the usual "{0}/{1}" form,
        /// and the event has no Task.
        /// </summary>
        [Event(2166, Message = "{0}: Queuing synchronization ({1}) failed: {2}", Level = EventLevel.Warning)]
        public void QueuingSynchronizationFailed(int customerId, string deviceId, string exception)
        {
            WriteEvent(2166, customerId, deviceId, exception);
        }

        [Event(2167, Message = "{0}: Demo to live {1} storage entities '{2}' deleted.", Level = EventLevel.Informational)]
        public void DemoToLiveTransitionStorageEntityDeleted(int customerId, int count, string entity)
        {
            WriteEvent(2167, customerId, count, entity);
        }

        /// <summary>
        /// Only the customerId is logged; the length of the timeout is not part of the payload.
        /// </summary>
        [Event(2168, Message = "{0}: Demo to live - check synchronization finished timeout.", Level = EventLevel.Informational)]
        public void DemoToLiveCheckSyncTimeout(int customerId)
        {
            WriteEvent(2168, customerId);
        }

        /// <summary>
        /// timeElapsed is a string, so any duration format the caller chooses is logged as it
        /// stands.
        /// </summary>
        [Event(2169, Message = "{0}: Synchronization of device '{1}' took '{2}'.", Level = EventLevel.Verbose)]
        public void SynchronizationEnded(int customerId, string deviceId, string timeElapsed)
        {
            WriteEvent(2169, customerId, deviceId, timeElapsed);
        }

        [Event(2170, Message = "{0}/{1}: {2} changed CA set(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void CostAllocationSetsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2170, customerId, deviceId, count);
        }

        /// <summary>
        /// No count is logged for access control settings, only the fact that they were
        /// synchronized.
        /// </summary>
        [Event(2171, Message = "{0}/{1}: AccessControl settings synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void AccessControlSettingsSynchronized(int customerId, string deviceId)
        {
            WriteEvent(2171, customerId, deviceId);
        }

        [Event(2174, Message = "{0}/{1}: {2}/{3} storage modules from SFI synchronized to AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void DailyUseStorageModulesSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2174, customerId, deviceId, count, totalCount);
        }

        [Event(2177, Message = "{0}/{1}: Service vendor for item '{2}' does not exist. Unable to check if it is internal or not.", Level = EventLevel.Warning, Task = Tasks.Synchronization)]
        public void ServiceVendorDoesNotExistUnableToCheckIsInternalFlag(int customerId, string deviceId, string item)
        {
            WriteEvent(2177, customerId, deviceId, item);
        }

        /// <summary>
        /// Verbose without a Task, as is the skip event below, so neither is visible to a listener
        /// filtering on the Synchronization task.
        /// </summary>
        [Event(2178, Message = "{0}/{1}: Synchronization run canceled.", Level = EventLevel.Verbose)]
        public void SynchronizationCanceled(int customerId, string deviceId)
        {
            WriteEvent(2178, customerId, deviceId);
        }

        /// <summary>
        /// Emitted when a run is refused because another run is already in progress, as the message
        /// says; the payload identifies only the customer and device.
        /// </summary>
        [Event(2179, Message = "{0}/{1}: Synchronization skipped since it is already running.", Level = EventLevel.Verbose)]
        public void SynchronizationSkipped(int customerId, string deviceId)
        {
            WriteEvent(2179, customerId, deviceId);
        }

        [Event(2180, Message = "{0}/{1}: {2} changed serialized item document(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void SerializedItemDocumentsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2180, customerId, deviceId, count);
        }

        [Event(2181, Message = "{0}/{1}: {2} changed serialized item instance comment(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void SerializedItemInstanceCommentsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2181, customerId, deviceId, count);
        }

        [Event(2182, Message = "{0}/{1}: {2}/{3} serialized item instance comments from SFI synchronized to AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void DailyUseSerializedItemInstanceCommentsSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2182, customerId, deviceId, count, totalCount);
        }

        [Event(2183, Message = "{0}/{1}: {2} pick(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PicksSynchronizedFromAP(int customerId, string deviceId, int count)
        {
            WriteEvent(2183, customerId, deviceId, count);
        }

        [Event(2184, Message = "{0}/{1}: {2} pick cost allocation(s) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void PickCostAllocationsSynchronizedFromAP(int customerId, string deviceId, int count)
        {
            WriteEvent(2184, customerId, deviceId, count);
        }

        /// <summary>
        /// type is the last parameter and names the bunch, for example synchronizedCount=20,
        /// type="X" renders "…: 20 events bunch 'X' synchronized to AP.".
        /// </summary>
        [Event(2185, Message = "{0}/{1}: {2} events bunch '{3}' synchronized to AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void EventsBunchSynchronized(int customerId, string deviceId, int synchronizedCount, string type)
        {
            WriteEvent(2185, customerId, deviceId, synchronizedCount, type);
        }

        /// <summary>
        /// status is logged as a string, so the caller decides how the AP status is rendered.
        /// </summary>
        [Event(2186, Message = "Device '{0}/{1}' is deleted on SFI and status on AP ({2}) is not for synchornization. Synchronization cancelled.", Level = EventLevel.Warning, Task = Tasks.Synchronization)]
        public void DeviceIsDeletedShopFloorInterfaceWithIncorrectStatus(int customerId, string deviceId, string status)
        {
            WriteEvent(2186, customerId, deviceId, status);
        }

        [Event(2187, Message = "{0}/{1}: Initial synchronization cannot be cancelled.", Level = EventLevel.Warning, Task = Tasks.Synchronization)]
        public void InitialSynchronizationCannotBeCancelled(int customerId, string deviceId)
        {
            WriteEvent(2187, customerId, deviceId);

        }

        /// <summary>
        /// This event has no customer or device in its payload: it carries the command name, the
        /// failure message, the try count and the retry delay as a string.
        /// </summary>
        [Event(2188, Message = "Retrying command '{0}' because of '{1}' for {2} times in '{3}'", Level = EventLevel.Warning, Task = Tasks.Synchronization)]
        public void RetryingSynchronizationWorkflowCommand(string command, string message, int tryNumber, string retryIn)
        {
            WriteEvent(2188, command, message, tryNumber, retryIn);

        }



        /// <summary>
        /// The delete-customer events set no Task, so they are grouped only by their IDs 2189 to
        /// 2192.
        /// </summary>
        [Event(2189, Message = "{0}: Delete customer workflow started.", Level = EventLevel.Informational)]
        public void DeleteCustomerWorkflowStarted(int customerId)
        {
            WriteEvent(2189, customerId);
        }

        [Event(2190, Message = "{0}: Delete customer workflow completed in {1}.", Level = EventLevel.Informational)]
        public void DeleteCustomerWorkflowCompleted(int customerId, string time)
        {
            WriteEvent(2190, customerId, time);
        }

        /// <summary>
        /// customerId is the last parameter but appears first in the text: count=4, entity="Stock",
        /// customerId=9 renders "9: Delete customer flow: 4 storage entities 'Stock' deleted.".
        /// </summary>
        [Event(2191, Message = "{2}: Delete customer flow: {0} storage entities '{1}' deleted.", Level = EventLevel.Informational)]
        public void DeleteCustomerStorageEntityDeleted(int count, string entity, int customerId)
        {
            // The payload order follows the parameters (count, entity, customerId), not the order
            // in which the message shows them.
            WriteEvent(2191, count, entity, customerId);
        }

        [Event(2192, Message = "{0}: Delete customer flow: database entities deleted.", Level = EventLevel.Informational)]
        public void DeleteCustomerDatabaseEntityDeleted(int customerId)
        {
            WriteEvent(2192, customerId);
        }



        /// <summary>
        /// This event has no customer or device, so it describes only the scheduling of matching
        /// items synchronization.
        /// </summary>
        [Event(2193, Message = "Matching items synchronization scheduled to '{0}'.", Level = EventLevel.Verbose)]
        public void MatchingItemsSynchronizationScheduled(string scheduleTime)
        {
            WriteEvent(2193, scheduleTime);
        }


        /// <summary>
        /// This event has an empty payload; WriteEvent with only an ID writes just the event and
        /// its message.
        /// </summary>
        [Event(2194, Message = "Matching items synchronization already scheduled.", Level = EventLevel.Verbose)]
        public void MatchingItemsSynchronizationAlreadyScheduled()
        {
            WriteEvent(2194);
        }


        [Event(2195, Message = "Matching items synchronization scheduling failed: {0}", Level = EventLevel.Warning)]
        public void MatchingItemsSynchronizationSchedulingFailed(string exception)
        {
            WriteEvent(2195, exception);
        }

        /// <summary>
        /// This is the per-device counterpart of the matching items scheduling events; scheduleTime
        /// is a caller-formatted string.
        /// </summary>
        [Event(2196, Message = "{0}/{1}: Device synchronization scheduled to '{2}'.", Level = EventLevel.Verbose)]
        public void DeviceSynchronizationScheduled(int customerId, string deviceId, string scheduleTime)
        {
            WriteEvent(2196, customerId, deviceId, scheduleTime);
        }


        [Event(2197, Message = "{0}/{1}: Device synchronization already scheduled.", Level = EventLevel.Verbose)]
        public void DeviceSynchronizationAlreadyScheduled(int customerId, string deviceId)
        {
            WriteEvent(2197, customerId, deviceId);
        }


        [Event(2198, Message = "{0}/{1}: Device synchronization scheduling failed: {2}", Level = EventLevel.Warning)]
        public void DeviceSynchronizationSchedulingFailed(int customerId, string deviceId, string exception)
        {
            WriteEvent(2198, customerId, deviceId, exception);
        }

        /// <summary>
        /// missedChanges is a single string, so any list of missed changes has to be joined by the
        /// caller before logging.
        /// </summary>
        [Event(2199, Message = "{0}/{1}: Device synchronization changes forced because heartbeat and missed changes: {2}", Level = EventLevel.Informational)]
        public void ForcingDeviceSynchornizationChangesBecauseDeviceHeartbeat(int customerId, string deviceId, string missedChanges)
        {
            WriteEvent(2199, customerId, deviceId, missedChanges);
        }

        /// <summary>
        /// version is logged as a string as it stands; no version comparison happens here.
        /// </summary>
        [Event(2200, Message = "{0}/{1}: Device changed to dynamic synchronization because of SFI version {2}", Level = EventLevel.Informational)]
        public void DeviceChangedToDynamicSynchronization(int customerId, string deviceId, string version)
        {
            WriteEvent(2200, customerId, deviceId, version);
        }

        [Event(2201, Message = "{0}/{1}: Getting of hardware info failed with message: {2}", Level = EventLevel.Warning)]
        public void GettingOfHardwareInfoFailed(int customerId, string deviceId, string exception)
        {
            WriteEvent(2201, customerId, deviceId, exception);
        }

        [Event(2202, Message = "Policies synchronization scheduled to '{0}'.", Level = EventLevel.Verbose)]
        public void PoliciesSynchronizationScheduled(string scheduleTime)
        {
            WriteEvent(2202, scheduleTime);
        }


        [Event(2203, Message = "Policies synchronization already scheduled.", Level = EventLevel.Verbose)]
        public void PoliciesSynchronizationAlreadyScheduled()
        {
            WriteEvent(2203);
        }


        [Event(2204, Message = "Policies synchronization scheduling failed: {0}", Level = EventLevel.Warning)]
        public void PoliciesSynchronizationSchedulingFailed(string exception)
        {
            WriteEvent(2204, exception);
        }

        /// <summary>
        /// Same shape as the other "synchronized from AP" counters: customer, device and a single
        /// count.
        /// </summary>
        [Event(2205, Message = "{0}/{1}: {2} returned quantity(ies) synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void ReturnedQuantitiesSynchronizedFromAP(int customerId, string deviceId, int count)
        {
            WriteEvent(2205, customerId, deviceId, count);
        }

        [Event(2206, Message = "{0}/{1}: {2} changed custom fields synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void CustomFieldsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2206, customerId, deviceId, count);
        }

        [Event(2207, Message = "{0}/{1}: {2} changed custom field list items synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void CustomFieldListItemsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2207, customerId, deviceId, count);
        }

        [Event(2208, Message = "{0}/{1}: {2} changed item custom field values synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void ItemCustomFieldValuesSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2208, customerId, deviceId, count);
        }

        [Event(2209, Message = "{0}/{1}: {2} changed stock custom field values synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void StockCustomFieldValuesSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2209, customerId, deviceId, count);
        }

        [Event(2210, Message = "{0}/{1}: {2} changed serializedItemInstance custom field values synchronized from AP.", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void SerializedItemInstanceCustomFieldValuesSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2210, customerId, deviceId, count);
        }

        /// <summary>
        /// Same {2}/{4} with skipped={3} layout as events 2143 and 2144, applied to returned
        /// quantities.
        /// </summary>
        [Event(2211, Message = "{0}/{1}: {2}/{4} returned quantities from SFI synchronized to AP (skipped={3}).", Level = EventLevel.Informational, Task = Tasks.Synchronization)]
        public void ReturnedQuantitiesSynchronized(int customerId, string deviceId, int count, int skipped, int totalCount)
        {
            WriteEvent(2211, customerId, deviceId, count, skipped, totalCount);
        }

        /// <summary>
        /// [NonEvent] keeps this overload out of the manifest, so it needs no ID and can take
        /// Exception and TimeSpan, which EventSource cannot serialize as event parameters.
        /// </summary>
        [NonEvent]
        public void MethodExecutionFailed(int customerId, string deviceId, Exception exception, int tryNumber, int totalNumberOfTries, TimeSpan retryIn)
        {
            // exception?.ToString() passes null instead of throwing when no exception is given.
            // TimeSpan.ToString() uses the constant format, so a 90-second delay becomes
            // "00:01:30".
            MethodExecutionFailed(customerId, deviceId, exception?.ToString(), tryNumber, totalNumberOfTries, retryIn.ToString());
        }

        /// <summary>
        /// Formats lastSynchronization and forwards it to the string overload of the same name.
        /// </summary>
        [NonEvent]
        public void MatchingItemsSynchronizationPosponed(int customerId, string deviceId, DateTimeOffset lastSynchronization)
        {
            // No ToLocalTime here, so the value keeps its original offset; its text follows the
            // current culture of DateTimeOffset.ToString().
            MatchingItemsSynchronizationPosponed(customerId, deviceId, lastSynchronization.ToString());
        }

        /// <summary>
        /// Converts both ends of the range before forwarding them to the string-typed overload.
        /// </summary>
        [NonEvent]
        public void MatchingItemsRequestedFromTimeRange(int customerId, string deviceId, DateTimeOffset from, DateTimeOffset to)
        {
            // ToLocalTime shifts each value to the server's local offset before formatting, so the
            // logged text changes with the host time zone while the instant stays the same.
            MatchingItemsRequestedFromTimeRange(customerId, deviceId, from.ToLocalTime().ToString(), to.ToLocalTime().ToString());
        }

        [NonEvent]
        public void DeviceSynchronizationPosponedForCustomer(int customerId, string deviceId, DateTimeOffset lastSynchronization)
        {
            DeviceSynchronizationPosponedForCustomer(customerId, deviceId, lastSynchronization.ToString());
        }

        /// <summary>
        /// Same conversion as the matching items range above, forwarded to the string overload of
        /// SynchronizationRequestedFromTimeRange.
        /// </summary>
        [NonEvent]
        public void SynchronizationRequestedFromTimeRange(int customerId, string deviceId, DateTimeOffset from, DateTimeOffset to)
        {
            SynchronizationRequestedFromTimeRange(customerId, deviceId, from.ToLocalTime().ToString(), to.ToLocalTime().ToString());
        }

        /// <summary>
        /// Overload resolution picks this method when DateTimeOffset arguments are passed and event
        /// 2145 when strings are passed, so both names stay callable.
        /// </summary>
        [NonEvent]
        public void PickListsSynchronizationRequestedFromTimeRange(int customerId, string deviceId, DateTimeOffset from, DateTimeOffset to)
        {
            // Calls event 2145 above with both ends converted to local time and formatted with the
            // current culture.
            PickListsSynchronizationRequestedFromTimeRange(customerId, deviceId, from.ToLocalTime().ToString(), to.ToLocalTime().ToString());
        }

        [NonEvent]
        public void ImagesRequestedFromTimeRange(int customerId, string deviceId, DateTimeOffset from, DateTimeOffset to)
        {
            ImagesRequestedFromTimeRange(customerId, deviceId, from.ToLocalTime().ToString(), to.ToLocalTime().ToString());
        }

        /// <summary>
        /// Only dateTime is converted; retryCounter is passed through as an int to the
        /// string-taking overload.
        /// </summary>
        [NonEvent]
        public void NextSynchronizationScheduledAt(int customerId, string deviceId, DateTimeOffset dateTime, int retryCounter)
        {
            // Unlike the postponement wrappers, this one applies ToLocalTime, so scheduled times
            // are logged in server local time.
            NextSynchronizationScheduledAt(customerId, deviceId, dateTime.ToLocalTime().ToString(), retryCounter);
        }

        /// <summary>
        /// This wrapper lets callers pass the domain object directly; the event itself receives the
        /// object's text form.
        /// </summary>
        [NonEvent]
        public void SynchronizedQuantityDoesNotHaveExistingAssignment(ItemLocationQuantity quantity)
        {
            // quantity?.ToString() yields null for a null quantity, and the text otherwise comes
            // from ItemLocationQuantity's own ToString.
            SynchronizedQuantityDoesNotHaveExistingAssignment(quantity?.ToString());
        }
        #endregion


        #region [ Missing reference events ]
        /// <summary>
        /// The missing-reference events use IDs 1000 to 1005, Warning level, the
        /// DomainLogicExceptions task and the SkipOnSync tag; {0} is the operation name written in
        /// square brackets.
        /// </summary>
        [Event(1000, Message = "[{0}] Cannot find parent stock (id={1}) for device ({2}).", Level = EventLevel.Warning, Task = Tasks.DomainLogicExceptions, Tags = Tags.SkipOnSync)]
        public void CannotFindParentStockForDevice(string operation, string stockId, string device)
        {
            // All four of these warnings take only string arguments, so IDs are passed as text,
            // for example stockId="42".
            WriteEvent(1000, operation, stockId, device);
        }

        /// <summary>
        /// entityType and entityId name the record that referred to the item, for example
        /// operation="Op", itemId="I1", entityType="Stock", entityId="S2" renders "[Op] Cannot find
        /// item with id='I1' from Stock 'S2'.".
        /// </summary>
        [Event(1001, Message = "[{0}] Cannot find item with id='{1}' from {2} '{3}'.", Level = EventLevel.Warning, Task = Tasks.DomainLogicExceptions, Tags = Tags.SkipOnSync)]
        public void CannotFindItemForAssignment(string operation, string itemId, string entityType, string entityId)
        {
            WriteEvent(1001, operation, itemId, entityType, entityId);
        }

        [Event(1002, Message = "[{0}] Cannot find device (id={1}) from assignment to {2}.", Level = EventLevel.Warning, Task = Tasks.DomainLogicExceptions, Tags = Tags.SkipOnSync)]
        public void CannotFindDeviceFromAssignment(string operation, string deviceId, string to)
        {
            WriteEvent(1002, operation, deviceId, to);
        }

        [Event(1003, Message = "[{0}] Cannot find location (id={1}) from assignment to {2}.", Level = EventLevel.Warning, Task = Tasks.DomainLogicExceptions, Tags = Tags.SkipOnSync)]
        public void CannotFindLocationFromAssignment(string operation, string locationId, string to)
        {
            WriteEvent(1003, operation, locationId, to);
        }

        [Event(1004, Message = "[{0}] Cannot find storage device (id={1}) for stock location {2}.", Level = EventLevel.Warning, Task = Tasks.DomainLogicExceptions, Tags = Tags.SkipOnSync)]
        public void CannotFindStorageDeviceForStockLocation(string operation, string storageDeviceId, string stockLocation)
        {
            WriteEvent(1004, operation, storageDeviceId, stockLocation);
        }

        /// <summary>
        /// stock identifies the satellite stock whose central stock reference with id
        /// centralStockId could not be found.
        /// </summary>
        [Event(1005, Message = "[{0}] Cannot find central stock (id={1}) for satellite stock {2}.", Level = EventLevel.Warning, Task = Tasks.DomainLogicExceptions, Tags = Tags.SkipOnSync)]
        public void CannotFindCentralStockForStock(string operation, string centralStockId, string stock)
        {
            WriteEvent(1005, operation, centralStockId, stock);
        }

        #endregion
    }
}
