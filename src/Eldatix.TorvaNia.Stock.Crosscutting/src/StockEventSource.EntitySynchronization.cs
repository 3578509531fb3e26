/*
 * Declares structured trace events that record how entity synchronization between AP and SFI
 * progresses for one customer and device. They cover per-entity change counts, the download, parse
 * and delete steps for synchronization, image and matching-item data, retry failures,
 * synchronization slots and a few validation warnings. Each public method passes its arguments
 * unchanged to EventSource.WriteEvent under the id declared in its Event attribute. Listeners
 * therefore receive the parameters as payload fields in declaration order and fill the Message by
 * placeholder index. The methods share no state beyond the EventSource itself, and callers decide
 * when and in what order each step is logged.
 */
using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        // CA
        [Event(2070, Message = "{0}/{1}: {2} changed CA structure(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void CostAllocationStructuresSynchronized(int customerId, string deviceId, int count)
        {
            // The id passed to WriteEvent must equal the id in the Event attribute, and the
            // arguments must follow the parameter order. EventSource builds the event's payload
            // schema from the method signature, so a mismatch makes the logged fields disagree
            // with what listeners expect.
            WriteEvent(2070, customerId, deviceId, count);
        }

        /// <summary>
        /// Ids in this partial class are not in numeric order, for example 2102 sits beside 2070
        /// under the CA heading. Every id must stay unique across all parts of StockEventSource,
        /// because EventSource keys its event metadata by id.
        /// </summary>
        [Event(2102, Message = "{0}/{1}: {2} changed CA level type(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void CostAllocationLevelTypesSynchronized(int customerId, string deviceId, int count)
        {
            // With three arguments of mixed int and string type, this call binds to the params
            // object[] overload of WriteEvent, so customerId and count are boxed on each call.
            WriteEvent(2102, customerId, deviceId, count);
        }

        /// <summary>
        /// Placeholders index method parameters, not their place in the sentence. Here {1} is
        /// deviceId and {0} is customerId, so a call with (12, "D7", true) renders as device 'D7'
        /// for customer '12', followed by the changesOnly flag.
        /// </summary>
        [Event(2063, Message = "Synchronizing device '{1}' for customer '{0}' (changes only: {2}).", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void SynchronizingDeviceForCustomer(int customerId, string deviceId, bool changesOnly)
        {
            // bool is a supported EventSource payload type and is written as a field of its own,
            // so listeners can filter on changesOnly without parsing the message.
            WriteEvent(2063, customerId, deviceId, changesOnly);
        }

        /// <summary>
        /// Uses the same task, (EventTask)3, as the other synchronization progress events here, so
        /// a trace can group these events by task.
        /// </summary>
        [Event(2064, Message = "{0}/{1}: Using on premise synchronization.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void SynchronizingOnPremise(int customerId, string deviceId)
        {
            // Events with only customerId and deviceId match the WriteEvent(int, int, string)
            // overload exactly, so no argument array is built.
            WriteEvent(2064, customerId, deviceId);
        }

        /// <summary>
        /// Warning level. The id travels as a string, so any key format the caller has is logged
        /// unchanged.
        /// </summary>
        [Event(2065, Message = "{0}/{1}: Unable to find item action list (id = {2}).", Level = EventLevel.Warning, Task = (EventTask)3)]
        public void UnableToFindItemActionList(int customerId, string deviceId, string id)
        {
            WriteEvent(2065, customerId, deviceId, id);
        }

        /// <summary>
        /// The count/totalCount pair follows the convention of the other SFI-to-AP events: {2} is
        /// the synchronized count and {3} the total, so 40 of 50 renders as 40/50.
        /// </summary>
        [Event(2066, Message = "{0}/{1}: {2}/{3} item action quantities from SFI synchronized to AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ItemActionQuantitiesSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            // Four payload values follow the id, and WriteEvent must receive them in exactly the
            // order (customerId, deviceId, count, totalCount).
            WriteEvent(2066, customerId, deviceId, count, totalCount);
        }

        [Event(2067, Message = "{0}/{1}: {2} changed serialized item(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void SerializedItemsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2067, customerId, deviceId, count);
        }

        /// <summary>
        /// Same payload shape as 2066, but with its own id, so serialized item instance counts can
        /// be told apart from item action quantities in a trace.
        /// </summary>
        [Event(2068, Message = "{0}/{1}: {2}/{3} serialized item instances from SFI synchronized to AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void DailyUseSerializedItemInstancesSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2068, customerId, deviceId, count, totalCount);
        }

        /// <summary>
        /// No Level or Task is set on this attribute, so it takes the EventAttribute defaults and
        /// is not grouped with the task 3 synchronization events.
        /// </summary>
        [Event(2069, Message = "Last synchronization updated for customer '{0}' and device '{1}'. Set to: {2}. ")]
        public void LastSynchronizationTimeHasBeenUpdatedFromDatabase(int customerId, string deviceId, string lastSynchronizationTime)
        {
            // lastSynchronizationTime arrives as a preformatted string, so the caller chooses its
            // format; the event passes the text on as it is.
            WriteEvent(2069, customerId, deviceId, lastSynchronizationTime);
        }

        /// <summary>
        /// length is a long, which allows values beyond the int range. Per the message, it counts
        /// extracted characters, not bytes.
        /// </summary>
        [Event(2071, Message = "{0}/{1}: Synchronization data downloaded and extracted to total length of {2} characters.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void SynchronizationDataDownloaded(int customerId, string deviceId, long length)
        {
            WriteEvent(2071, customerId, deviceId, length);
        }

        /// <summary>
        /// Verbose level. The data string can carry the whole parsed content, and it is dispatched
        /// only to listeners enabled at Verbose, which keeps it out of Informational traces.
        /// </summary>
        [Event(2072, Message = "{0}/{1}: Synchronization data parsed to the memory entities: {2}.", Level = EventLevel.Verbose, Task = (EventTask)3)]
        public void SynchronizationDataParsed(int customerId, string deviceId, string data)
        {
            WriteEvent(2072, customerId, deviceId, data);
        }

        /// <summary>
        /// The blobId logged here can be matched against other events that name the same AP data
        /// id.
        /// </summary>
        [Event(2073, Message = "{0}/{1}: Synchronization data from AP with id = {2} successfully deleted.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void SynchronizationDataDeleted(int customerId, string deviceId, string blobId)
        {
            WriteEvent(2073, customerId, deviceId, blobId);
        }

        /// <summary>
        /// Created (2074) and updated (2075) are separate ids, so a trace can tell the first
        /// creation of the device information on AP from a later update of it.
        /// </summary>
        [Event(2074, Message = "{0}/{1}: Device information has been synchronized (created) on AP from SFI.", Level = EventLevel.Verbose, Task = (EventTask)3)]
        public void DeviceInformationSynchronizedAndCreatedForDevice(int customerId, string deviceId)
        {
            WriteEvent(2074, customerId, deviceId);
        }

        [Event(2075, Message = "{0}/{1}: Device information has been synchronized (updated) on AP from SFI.", Level = EventLevel.Verbose, Task = (EventTask)3)]
        public void DeviceInformationSynchronizedAndUpdatedForDevice(int customerId, string deviceId)
        {
            WriteEvent(2075, customerId, deviceId);
        }

        /// <summary>
        /// By their messages, ids 2076 to 2081 trace one images download: start, requested range,
        /// prepared blob id, parsed data, deleted blob and completion. The blob id from 2078 can be
        /// matched with the one in 2080.
        /// </summary>
        [Event(2076, Message = "{0}/{1}: Download of the images started.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ImagesDownloadStarted(int customerId, string deviceId)
        {
            WriteEvent(2076, customerId, deviceId);
        }

        /// <summary>
        /// from and to are passed as strings, so the caller formats the time range and listeners
        /// see it verbatim.
        /// </summary>
        [Event(2077, Message = "{0}/{1}: Images requested in time range from {2} to {3}.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ImagesRequestedFromTimeRange(int customerId, string deviceId, string from, string to)
        {
            WriteEvent(2077, customerId, deviceId, from, to);
        }

        /// <summary>
        /// The blobId names the data AP prepared for this images request; the same id is expected
        /// again in the 2080 deletion event.
        /// </summary>
        [Event(2078, Message = "{0}/{1}: Images data prepared by AP accessible with id = {2}.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ImagessDataPrepared(int customerId, string deviceId, string blobId)
        {
            WriteEvent(2078, customerId, deviceId, blobId);
        }

        /// <summary>
        /// Verbose, like 2072, because the data argument can hold the whole parsed content.
        /// </summary>
        [Event(2079, Message = "{0}/{1}: Images data parsed to the memory entities: {2}.", Level = EventLevel.Verbose, Task = (EventTask)3)]
        public void ImagesDataParsed(int customerId, string deviceId, string data)
        {
            WriteEvent(2079, customerId, deviceId, data);
        }

        [Event(2080, Message = "{0}/{1}: Images data from AP with id = {2} successfully deleted.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ImagesDataDeleted(int customerId, string deviceId, string blobId)
        {
            WriteEvent(2080, customerId, deviceId, blobId);
        }

        [Event(2081, Message = "{0}/{1}: Images import completed", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ImagesImportCompleted(int customerId, string deviceId)
        {
            WriteEvent(2081, customerId, deviceId);
        }

        /// <summary>
        /// Like 2071, length is a long that counts extracted characters.
        /// </summary>
        [Event(2082, Message = "{0}/{1}: Entity thumbnails data downloaded and extracted to total length of {2} characters.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void EntityThumbnailsDataDownloaded(int customerId, string deviceId, long length)
        {
            WriteEvent(2082, customerId, deviceId, length);
        }

        [Event(2083, Message = "{0}/{1}: {2} changed entity thumbnail(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void EntityThumbnailsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2083, customerId, deviceId, count);
        }

        /// <summary>
        /// Pick, time period and shift quantity restrictions log under three separate ids (2084 to
        /// 2086) with the same payload shape, so each entity type's count can be traced on its own.
        /// </summary>
        [Event(2084, Message = "{0}/{1}: {2} changed pick quantity restriction(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void PickQuantityRestrictionsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2084, customerId, deviceId, count);
        }

        [Event(2085, Message = "{0}/{1}: {2} changed time period quantity restriction(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void TimePeriodQuantityRestrictionsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2085, customerId, deviceId, count);
        }

        [Event(2086, Message = "{0}/{1}: {2} changed shift quantity restriciton(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ShiftQuantityRestrictionsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2086, customerId, deviceId, count);
        }

        /// <summary>
        /// Carries no count, unlike its neighbours; it records only that the settings step ran.
        /// </summary>
        [Event(2087, Message = "{0}/{1}: Stock settings synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void StockSettingsSynchronized(int customerId, string deviceId)
        {
            WriteEvent(2087, customerId, deviceId);
        }

        [Event(2088, Message = "{0}/{1}: {2} changed document(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void DocumentsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2088, customerId, deviceId, count);
        }

        [Event(2089, Message = "{0}/{1}: {2} changed item image(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ItemImagesSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2089, customerId, deviceId, count);
        }

        [Event(2090, Message = "{0}/{1}: {2} changed item categories synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ItemCategoriesSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2090, customerId, deviceId, count);
        }

        /// <summary>
        /// Warning level. The message puts a slash and space after the customer id, so (12, "D7")
        /// renders as "12/ Device D7 not connected".
        /// </summary>
        [Event(2091, Message = "{0}/ Device {1} not connected", Level = EventLevel.Warning, Task = (EventTask)3)]
        public void DeviceNotConnected(int customerId, string deviceId)
        {
            WriteEvent(2091, customerId, deviceId);
        }

        [Event(2092, Message = "{0}/{1}: {2} changed vendors settings synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void VendorsSettingsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2092, customerId, deviceId, count);
        }

        [Event(2093, Message = "{0}/{1}: {2} changed Customer setting(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void CustomerSettingsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2093, customerId, deviceId, count);
        }

        [Event(2094, Message = "{0}/{1}: {2} changed translation entry(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void TranslationEntriesSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2094, customerId, deviceId, count);
        }

        [Event(2095, Message = "{0}/{1}: {2} changed item translation(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ItemTranslationsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2095, customerId, deviceId, count);
        }

        [Event(2096, Message = "{0}/{1}: {2} changed userKey(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void UserKeysSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2096, customerId, deviceId, count);
        }

        [Event(2097, Message = "{0}/{1}: {2} changed item notification(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ItemNotificationsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2097, customerId, deviceId, count);
        }

        /// <summary>
        /// Validation events use ValidationTask and TagEight instead of task 3. They carry no
        /// customer or device, only the message text or a single string.
        /// </summary>
        [Event(2098, Message = "Email address must be specified.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ItemNotificationEmailMustBeSpecified()
        {
            // With only the id, WriteEvent sends an empty payload, and the Message has no
            // placeholders to fill.
            WriteEvent(2098);
        }

        [Event(2099, Message = "Email address must be specified.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ItemNotificationInvalidEmailFormat()
        {
            WriteEvent(2099);
        }

        /// <summary>
        /// No Level or Task is set, so this event relies on the EventAttribute defaults. The
        /// parameter is named device, but it fills the same {1} slot as deviceId elsewhere.
        /// </summary>
        [Event(2100, Message = "{0}/{1}: Device is now waiting for synchronization slot")]
        public void WaitingForSynchronizationSlot(int customerId, string device)
        {
            WriteEvent(2100, customerId, device);
        }

        /// <summary>
        /// Pairs with 2100 for the same customer and device; the time between the two events shows
        /// how long the device waited for a slot.
        /// </summary>
        [Event(2101, Message = "{0}/{1}: Synchronization slot received for device.")]
        public void SynchronizationSlotReceived(int customerId, string device)
        {
            WriteEvent(2101, customerId, device);
        }

        /// <summary>
        /// itemNotification is a string, so the caller decides how the notification is described in
        /// {0}.
        /// </summary>
        [Event(2103, Message = "Item must be specified for ItemNotification ({0}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ItemMustBeSpecifiedForItemNotification(string itemNotification)
        {
            WriteEvent(2103, itemNotification);
        }

        /// <summary>
        /// item is logged as given, so the caller's text identifies which item already has a
        /// notification.
        /// </summary>
        [Event(2104, Message = "Item notification for specific item ({0}) already exist.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ItemNotificationForSpecificItemAlreadyExist(string item)
        {
            WriteEvent(2104, item);
        }

        [Event(2105, Message = "{0}/{1}: {2} changed spare part relation(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void SparePartRelationsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2105, customerId, deviceId, count);
        }

        /// <summary>
        /// Same count/totalCount shape as the other daily use events: {2} synchronized out of {3}.
        /// </summary>
        [Event(2106, Message = "{0}/{1}: {2}/{3} stock locations from SFI synchronized to AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void DailyUseStockLocationsSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2106, customerId, deviceId, count, totalCount);
        }

        [Event(2107, Message = "{0}/{1}: {2} changed code entity(ies) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void CodeEntitiesSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2107, customerId, deviceId, count);
        }

        /// <summary>
        /// Counterpart of 2107. Code entities appear both as changes from AP (2107) and as
        /// SFI-to-AP daily use counts (2108), each under its own id.
        /// </summary>
        [Event(2108, Message = "{0}/{1}: {2}/{3} code entities from SFI synchronized to AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void DailyUseCodeEntitiesSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2108, customerId, deviceId, count, totalCount);
        }

        [Event(2110, Message = "{0}/{1}: {2} changed customer(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void CustomersSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2110, customerId, deviceId, count);
        }

        /// <summary>
        /// Counterpart of 2096 for the opposite direction, SFI to AP, with a total as well as a
        /// count.
        /// </summary>
        [Event(2111, Message = "{0}/{1}: {2}/{3} user keys from SFI synchronized to AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void DailyUseUserKeysSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2111, customerId, deviceId, count, totalCount);
        }

        /// <summary>
        /// Warning level. Names the device as '{0}/{1}', customer first, matching the parameter
        /// order.
        /// </summary>
        [Event(2112, Message = "Device '{0}/{1}' is deleted on both AP and SFI. Synchronization cancelled (nothing to synchronize).", Level = EventLevel.Warning, Task = (EventTask)3)]
        public void DeviceIsDeletedOnBothAdminPortalAndShopFloorInterface(int customerId, string deviceId)
        {
            WriteEvent(2112, customerId, deviceId);
        }

        [Event(2113, Message = "{0}/{1}: {2} changed manufacturer's settings synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void ManufactuererSettingsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2113, customerId, deviceId, count);
        }

        /// <summary>
        /// By their messages, ids 2114 to 2120 trace a matching items download: start, requested
        /// range, prepared blob id, downloaded length, deleted blob, completion time and the
        /// synchronized item counts.
        /// </summary>
        [Event(2114, Message = "{0}/{1}: Download of the matching items started.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void MatchingItemsDownloadStarted(int customerId, string deviceId)
        {
            WriteEvent(2114, customerId, deviceId);
        }

        [Event(2115, Message = "{0}/{1}: Matching items requested in time range from {2} to {3}.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void MatchingItemsRequestedFromTimeRange(int customerId, string deviceId, string from, string to)
        {
            WriteEvent(2115, customerId, deviceId, from, to);
        }

        [Event(2116, Message = "{0}/{1}: Matching items data prepared by AP accessible with id = {2}.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void MatchingItemsDataPrepared(int customerId, string deviceId, string blobId)
        {
            WriteEvent(2116, customerId, deviceId, blobId);
        }

        /// <summary>
        /// As with 2071 and 2082, length is a long counting extracted characters.
        /// </summary>
        [Event(2117, Message = "{0}/{1}: Matching items data downloaded and extracted to total length of {2} characters.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void MatchingItemsDataDownloaded(int customerId, string deviceId, long length)
        {
            WriteEvent(2117, customerId, deviceId, length);
        }

        [Event(2118, Message = "{0}/{1}: Matching items data from AP with id = {2} successfully deleted.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void MatchingItemsDataDeleted(int customerId, string deviceId, string blobId)
        {
            WriteEvent(2118, customerId, deviceId, blobId);
        }

        /// <summary>
        /// time is a preformatted string, so the duration format in {2} is set by the caller.
        /// </summary>
        [Event(2119, Message = "{0}/{1}: Matching items synchronization completed in {2}.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void MatchingItemsSynchronizationCompleted(int customerId, string deviceId, string time)
        {
            WriteEvent(2119, customerId, deviceId, time);
        }

        /// <summary>
        /// {2} is the number of successfully synchronized items and {3} the total, so 95 of 100
        /// renders as "95/100 items".
        /// </summary>
        [Event(2120, Message = "{0}/{1}: Matching items data synchronized with total {2}/{3} items.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void MatchingItemsDataSynchronized(int customerId, string deviceId, int sucessfull, int total)
        {
            WriteEvent(2120, customerId, deviceId, sucessfull, total);
        }

        [Event(2121, Message = "{0}/{1}: {2}/{3} item action lists from SFI synchronized to AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void DailyUseItemActionListsSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2121, customerId, deviceId, count, totalCount);
        }

        [Event(2122, Message = "{0}/{1}: {2}/{3} item actions from SFI synchronized to AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void DailyUseItemActionsSynchronized(int customerId, string deviceId, int count, int totalCount)
        {
            WriteEvent(2122, customerId, deviceId, count, totalCount);
        }

        /// <summary>
        /// Placeholders are out of parameter order: the exception ({2}) is printed last, after try
        /// {3} from {4} and the retry delay {5}. For example (12, "D7", "Timeout", 2, 5,
        /// "00:00:10") renders as "try 2 from 5. Retry in 00:00:10. Exception: Timeout". Verbose
        /// level, so only detailed traces get each retry.
        /// </summary>
        [Event(2123, Message = "{0}/{1}: Method execution failed in retry mode during try {3} from {4}. Retry in {5}. Exception: {2}", Level = EventLevel.Verbose, Task = (EventTask)3)]
        public void MethodExecutionFailed(int customerId, string deviceId, string exception, int tryNumber, int totalNumberOfTries, string retryIn)
        {
            // Six payload values go through the params object[] overload, and they must stay in
            // the order (customerId, deviceId, exception, tryNumber, totalNumberOfTries, retryIn)
            // for the placeholders above to resolve.
            WriteEvent(2123, customerId, deviceId, exception, tryNumber, totalNumberOfTries, retryIn);
        }

        /// <summary>
        /// 2124 and 2125 bracket an SFI domain update, so the time between them for one
        /// customer/device is the update's duration.
        /// </summary>
        [Event(2124, Message = "{0}/{1}: Update of the SFI domain started.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void DomainUpdateStarted(int customerId, string deviceId)
        {
            WriteEvent(2124, customerId, deviceId);
        }

        [Event(2125, Message = "{0}/{1}: Update of the SFI domain completed.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void DomainUpdateCompleted(int customerId, string deviceId)
        {
            WriteEvent(2125, customerId, deviceId);
        }

        /// <summary>
        /// Five payload values, with item, serialNumber and serviceList as strings. The event is
        /// logged per instance, so a large update produces one event per added instance.
        /// </summary>
        [Event(2126, Message = "{0}/{1}: Serialized item {2} instance {3} added to service list {4}.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void SerializedItemInstanceAddedToServiceList(int customerId, string deviceId, string item, string serialNumber, string serviceList)
        {
            WriteEvent(2126, customerId, deviceId, item, serialNumber, serviceList);
        }

        /// <summary>
        /// {3} is added and {4} is skipped, even though the message names skipped first. So total
        /// 100, added 70 and skipped 30 renders as "Total 100 ..., 30 were not for internal
        /// vendors, 70 added to service lists".
        /// </summary>
        [Event(2127, Message = "{0}/{1}: Total {2} serialized item instances found, {4} were not for internal vendors, {3} added to service lists.", Level = EventLevel.Verbose, Task = (EventTask)3)]
        public void SerializedItemInstancesSummary(int customerId, string deviceId, int total, int added, int skipped)
        {
            WriteEvent(2127, customerId, deviceId, total, added, skipped);
        }

        /// <summary>
        /// Parameter order differs from most events: name comes first and customerId last, so {2}
        /// is the customer and {1} the device. ("Documents", "D7", 12) renders as device '12/D7'.
        /// </summary>
        [Event(2128, Message = "'{0}' has been skipped for device '{2}/{1}' because it is deleted on Admin Portal.", Level = EventLevel.Warning, Task = (EventTask)3)]
        public void SynchronizationPartSkippedForDevice(string name, string deviceId, int customerId)
        {
            // The arguments must stay in the method's order (name, deviceId, customerId), not the
            // customer-first order used by the other events.
            WriteEvent(2128, name, deviceId, customerId);
        }

        /// <summary>
        /// Verbose level. lastSynchronization is a preformatted string shown in {2}; 2130 logs the
        /// same case for matching items.
        /// </summary>
        [Event(2129, Message = "Synchronization of the device '{1}' for customer '{0}' postponed because last synchronization was at '{2}'.", Level = EventLevel.Verbose, Task = (EventTask)3)]
        public void DeviceSynchronizationPosponedForCustomer(int customerId, string deviceId, string lastSynchronization)
        {
            WriteEvent(2129, customerId, deviceId, lastSynchronization);
        }

        [Event(2130, Message = "{0}/{1}: Matching items synchronization postponed because last synchronization was at '{2}'.", Level = EventLevel.Verbose, Task = (EventTask)3)]
        public void MatchingItemsSynchronizationPosponed(int customerId, string deviceId, string lastSynchronization)
        {
            WriteEvent(2130, customerId, deviceId, lastSynchronization);
        }

        /// <summary>
        /// deviceId comes first and customerId second, so {1} is the customer and {0} the device.
        /// No Task is set, so the event falls outside the task 3 group.
        /// </summary>
        [Event(2131, Message = "{1}: Forced synchronization of device id={0} finished (user name: {2}).", Level = EventLevel.Verbose)]
        public void ForcedSynchronizationOfDeviceFinished(string deviceId, int customerId, string userName)
        {
            WriteEvent(2131, deviceId, customerId, userName);
        }

        /// <summary>
        /// storageDevice takes the {1} slot that deviceId fills elsewhere. This is a Warning with
        /// no Task, and the exception is a string holding whatever text the caller passes.
        /// </summary>
        [Event(2132, Message = "{0}: Synchronization of the storage device ({1}) to Trajectory failed: {2}", Level = EventLevel.Warning)]
        public void SynchronizationToTrajectoryFailed(int customerId, string storageDevice, string exception)
        {
            WriteEvent(2132, customerId, storageDevice, exception);
        }

        /// <summary>
        /// Informational start event for the same storage device synchronization that 2132 reports
        /// as failed.
        /// </summary>
        [Event(2133, Message = "{0}: Synchronization of the storage device ({1}) to Trajectory started.", Level = EventLevel.Informational)]
        public void SynchronizingStorageDeviceToTrajectory(int customerId, string storageDevice)
        {
            WriteEvent(2133, customerId, storageDevice);
        }

        /// <summary>
        /// Warning with no Task. The exception text is logged as given in {2}.
        /// </summary>
        [Event(2134, Message = "{0}/{1}: Getting of device OS failed with message: {2}", Level = EventLevel.Warning)]
        public void GettingOfOperatingSystemFailed(int customerId, string deviceId, string exception)
        {
            WriteEvent(2134, customerId, deviceId, exception);
        }

        [Event(2136, Message = "{0}/{1}: {2} changed assembly item relation(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void AssemblyItemRelationsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2136, customerId, deviceId, count);
        }

        /// <summary>
        /// Pick lists and their item, CA and user relations log under separate ids (2138 to 2141)
        /// with the same (customerId, deviceId, count) payload, so each relation type's count can
        /// be traced on its own.
        /// </summary>
        [Event(2138, Message = "{0}/{1}: {2} changed pick list(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void PickListsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2138, customerId, deviceId, count);
        }

        [Event(2139, Message = "{0}/{1}: {2} changed pick list item relation(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void PickListItemRelationsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2139, customerId, deviceId, count);
        }

        [Event(2140, Message = "{0}/{1}: {2} changed pick list CA relation(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void PickListCARelationsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2140, customerId, deviceId, count);
        }

        [Event(2141, Message = "{0}/{1}: {2} changed pick list user relation(s) synchronized from AP.", Level = EventLevel.Informational, Task = (EventTask)3)]
        public void PickListUserRelationsSynchronized(int customerId, string deviceId, int count)
        {
            WriteEvent(2141, customerId, deviceId, count);
        }
    }
}
