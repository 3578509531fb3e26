/*
 * Defines the validation warnings that the stock services raise through an EventSource. Each
 * method is a typed entry point whose [Event] attribute declares an id, a message template, and
 * optionally a level, task and tags. The method body forwards the same id and its parameters, in
 * declared order, to WriteEvent. Callers invoke a method when a check has already failed; none of
 * these methods tests anything itself. The runtime fills the Message placeholders by parameter
 * position and delivers the event to every enabled listener or trace session. Keep the attribute
 * id, the WriteEvent id and the argument order in step, because listeners decode each payload by
 * the definition registered for that id.
 */
using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Domain.Services.EventSource;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        /// <summary>
        /// Task value that groups almost every event below, so a listener can select them together.
        /// Events 1037 and 1106 to 1108 leave Task unset, so they fall outside this grouping.
        /// </summary>
        private const EventTask ValidationTask = (EventTask)1;
        /// <summary>
        /// EventTags are bit flags passed to listeners with each event. The values 1, 2 and 8
        /// occupy separate bits, and each constant name reflects only its number. Several events
        /// set no Tags and so carry none.
        /// </summary>
        private const EventTags TagOne = (EventTags)1;
        /// <summary>
        /// Used only by the three id-conflict events 1007, 1008 and 1014.
        /// </summary>
        private const EventTags TagTwo = (EventTags)2;
        private const EventTags TagEight = (EventTags)8;

        /// <summary>
        /// Ids must be unique across the whole class, and the method name becomes the event name
        /// that consumers see, so renaming or renumbering changes what listeners match on.
        /// Placeholders index the parameters: {0} is operation, {1} deviceId and {2} storageDevice.
        /// </summary>
        [Event(1006, Message = "[{0}] Cannot find device (id={1}) for storage device {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotFindDeviceForStorageDevice(string operation, string deviceId, string storageDevice)
        {
            // Three string arguments match the typed WriteEvent(int, string, string, string)
            // overload, so no argument array is built.
            WriteEvent(1006, operation, deviceId, storageDevice);
        }

        /// <summary>
        /// {1} is the kind of entity and {2} its id, as the caller supplies them. For example,
        /// ("Add", "Item", "42") renders "[Add] Cannot add Item with id=42 because entity with same
        /// id already exists."
        /// </summary>
        [Event(1007, Message = "[{0}] Cannot add {1} with id={2} because entity with same id already exists.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagTwo)]
        public void CannotAddEntityWithNonUniqueId(string operation, string entity, string entityId)
        {
            WriteEvent(1007, operation, entity, entityId);
        }

        [Event(1008, Message = "[{0}] Cannot modify {1} with id={2} because no entity with such id exists in the system.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagTwo)]
        public void CannotModifyNonExistentEntity(string operation, string entity, string entityId)
        {
            WriteEvent(1008, operation, entity, entityId);
        }

        /// <summary>
        /// No Tags here, so the event carries none. Events 1010, 1011, 1012, 1109 and 1128 are the
        /// same.
        /// </summary>
        [Event(1009, Message = "[{0}] Only one physical cost allocation level is allowed (existing: {1}, conflicting: {2}).", Level = EventLevel.Warning, Task = ValidationTask)]
        public void OnlyOnePhysicalCostAllocationLevelIsAllowed(string operation, string existingCal, string conflictingCal)
        {
            WriteEvent(1009, operation, existingCal, conflictingCal);
        }

        [Event(1010, Message = "[{0}] Failed because {1} has assigned entites {2}.", Level = EventLevel.Warning, Task = ValidationTask)]
        public void CannotOperateEntityWithAssignedChilden(string operation, string entity, string assignedEntities)
        {
            WriteEvent(1010, operation, entity, assignedEntities);
        }

        /// <summary>
        /// The template names {2} before {1}. With existing "A" and conflicting "B", the text reads
        /// "... because B has conflicting (non-unique) name with A." The argument order still
        /// follows the method signature, not the text.
        /// </summary>
        [Event(1011, Message = "[{0}] Failed because {2} has conflicting (non-unique) name with {1}.", Level = EventLevel.Warning, Task = ValidationTask)]
        public void NonUniqueNamesAreDisallowed(string operation, string existing, string conflicting)
        {
            WriteEvent(1011, operation, existing, conflicting);
        }

        /// <summary>
        /// Again {2} comes first: the dimension value is named before the storage device it was
        /// assigned in.
        /// </summary>
        [Event(1012, Message = "[{0}] Dimension {2} assigned in {1} is invalid.", Level = EventLevel.Warning, Task = ValidationTask)]
        public void StorageDeviceWithInvalidDimension(string operation, string storageDevice, string dimension)
        {
            WriteEvent(1012, operation, storageDevice, dimension);
        }

        /// <summary>
        /// Only two payload fields. The template has no {2}, so the call passes just the operation
        /// and the stock id.
        /// </summary>
        [Event(1013, Message = "[{0}] Failed. Stock (id={1}) can't be central for itself.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void StockCannotBeCentralForItself(string operation, string stockId)
        {
            WriteEvent(1013, operation, stockId);
        }

        /// <summary>
        /// The payload names only the entity kind. The id values involved are not logged.
        /// </summary>
        [Event(1014, Message = "[{0}] The id of the {1} cannot be changed during update.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagTwo)]
        public void CannotModifyEntityIdDuringUpdate(string operation, string entity)
        {
            WriteEvent(1014, operation, entity);
        }

        [Event(1015, Message = "[{0}] Cannot find item (id={1}) for pick ({2}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotFindItemForPick(string operation, string itemId, string pick)
        {
            WriteEvent(1015, operation, itemId, pick);
        }

        [Event(1016, Message = "[{0}] Cannot find stock location (id={1}) for pick ({2}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotFindStockLocationForPick(string operation, string stockLocationId, string pick)
        {
            WriteEvent(1016, operation, stockLocationId, pick);
        }

        /// <summary>
        /// The quantity arrives as a string, so the caller decides how the number is rendered. With
        /// pick "P1" and quantity "-3", the text is "[op] Pick P1 quantity must be greater than
        /// zero but is -3."
        /// </summary>
        [Event(1017, Message = "[{0}] Pick {1} quantity must be greater than zero but is {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void PickQuantityMustBeGreaterThanZero(string operation, string pick, string quantity)
        {
            WriteEvent(1017, operation, pick, quantity);
        }

        [Event(1018, Message = "[{0}] Item (id={1}) is not available for pick {2} on current device.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ItemIsNotAvailableForPick(string operation, string itemId, string pick)
        {
            WriteEvent(1018, operation, itemId, pick);
        }

        /// <summary>
        /// Unlike 1017, the requested and available counts are not part of the payload; only the
        /// pick is identified.
        /// </summary>
        [Event(1019, Message = "[{0}] Pick {1} quantity cannot be greater than number of items available in the device.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void PickQuantityIsGreaterThanNumberOfAvailableItems(string operation, string pick)
        {
            WriteEvent(1019, operation, pick);
        }

        /// <summary>
        /// Four string arguments go beyond the typed WriteEvent overloads.
        /// </summary>
        [Event(1020, Message = "[{0}] Item {1} is not assigned to the location {2} for pick {3}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ItemNotAvailableOnStockLocationForPick(string operation, string item, string location, string pick)
        {
            // This call therefore uses the params object[] form of WriteEvent, which packs the
            // arguments into a new array for every event written.
            WriteEvent(1020, operation, item, location, pick);
        }

        [Event(1021, Message = "[{0}] Cannot return more items {1} to the location {2} than picked.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotReturnMoreItemsToLocationThanPicked(string operation, string item, string location)
        {
            WriteEvent(1021, operation, item, location);
        }

        /// <summary>
        /// The payload is the operation name alone, because there is no entity whose details could
        /// be logged.
        /// </summary>
        [Event(1022, Message = "[{0} Cannot process null entity.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotProcessNullEntity(string operation)
        {
            WriteEvent(1022, operation);
        }

        [Event(1023, Message = "[{0}] Return {1} quantity must be greater than zero but is {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ReturnQuantityMustBeGreaterThanZero(string operation, string @return, string quantity)
        {
            WriteEvent(1023, operation, @return, quantity);
        }

        [Event(1024, Message = "[{0}] Cannot find item (id={1}) for return ({2}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotFindItemForReturn(string operation, string itemId, string @return)
        {
            WriteEvent(1024, operation, itemId, @return);
        }

        [Event(1025, Message = "[{0}] Cannot find stock location (id={1}) for return ({2}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotFindStockLocationForReturn(string operation, string stockLocationId, string @return)
        {
            WriteEvent(1025, operation, stockLocationId, @return);
        }

        /// <summary>
        /// There is no operation prefix; the rejected id is the only payload. The allowed
        /// characters appear only in the message text, so if the rule changes, this text must be
        /// edited by hand.
        /// </summary>
        [Event(1026, Message = "Entity id can contain only numbers and letters (a-z) but is {0}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void InvalidEntityId(string id)
        {
            WriteEvent(1026, id);
        }

        /// <summary>
        /// {2} is the user name of the requesting user, so that user name ends up in every trace
        /// that records this event.
        /// </summary>
        [Event(1027, Message = "[{0}] Cannot find inventory (id={1}) for user {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotFindInventory(string operation, string inventoryId, string username)
        {
            WriteEvent(1027, operation, inventoryId, username);
        }

        /// <summary>
        /// There is no operation argument here: {0} is the inventory id and {1} the user name.
        /// </summary>
        [Event(1028, Message = "[Cannot find inventory item (id={0}) for user {1} to change quantity.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotFindInventoryItemToChangeQuantity(string inventoryId, string username)
        {
            WriteEvent(1028, inventoryId, username);
        }

        [Event(1029, Message = "[{0}] Inventory item {1} real quantity cannot be {2} (less than zero).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void RealQuantityCannotBeLessThanZero(string operation, string inventoryItem, string quantity)
        {
            WriteEvent(1029, operation, inventoryItem, quantity);
        }

        [Event(1030, Message = "[{0}] Cannot change quantity during inventory ({1}) without reason.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotChangeQuantityWithoutReason(string operation, string inventoryItem)
        {
            WriteEvent(1030, operation, inventoryItem);
        }

        /// <summary>
        /// No payload, so WriteEvent(int) is used and the message contains no placeholders.
        /// </summary>
        [Event(1031, Message = "Cannot create inventory with duplicated item assignments.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotCreateInventoryWithDuplicatedItemAssignments()
        {
            WriteEvent(1031);
        }

        /// <summary>
        /// The only value logged is the assignment id that could not be matched.
        /// </summary>
        [Event(1032, Message = "Cannot create inventory for non-existent item assignment (id={0}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotCreateInventoryForNonExistentItemAssignment(string itemAssignmentId)
        {
            WriteEvent(1032, itemAssignmentId);
        }

        /// <summary>
        /// (string, int, string) has no typed WriteEvent overload, so this call takes the params
        /// object[] path and boxes intervalInMs. The interval stays an integer field, so listeners
        /// can compare it numerically. A value of 500 renders as "(500ms)".
        /// </summary>
        [Event(1033, Message = "[{0}] Too short synchronization interval ({1}ms) set for device ({2}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void InvalidSynchronizationInterval(string operation, int intervalInMs, string deviceName)
        {
            WriteEvent(1033, operation, intervalInMs, deviceName);
        }

        /// <summary>
        /// Same shape and argument path as 1033, applied to the logout interval.
        /// </summary>
        [Event(1034, Message = "[{0}] Too short logout interval ({1}ms) set for device ({2}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void InvalidLogoutInterval(string operation, int intervalInMs, string deviceName)
        {
            WriteEvent(1034, operation, intervalInMs, deviceName);
        }

        /// <summary>
        /// Starts the device-configuration warnings 1035, 1036 and 1040 to 1042. They take the
        /// storage device as {0} and have no operation prefix.
        /// </summary>
        [Event(1035, Message = "Communication port is missing on location controlled storage device ({0})", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CommunicationPortIsMissingOnLocationControlledStorageDevice(string storageDevice)
        {
            WriteEvent(1035, storageDevice);
        }

        [Event(1036, Message = "Manufacturer is missing on location controlled storage device ({0})", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ManufacturerIsMissingOnLocationControlledStorageDevice(string storageDevice)
        {
            WriteEvent(1036, storageDevice);
        }

        /// <summary>
        /// Sets only a level and a message: no task and no tags. A listener that filters on
        /// ValidationTask therefore does not receive this event.
        /// </summary>
        [Event(1037, Message = "[{0}] Item location assignment ({1}) cannot be deleted where there are physical items left in the location.", Level = EventLevel.Warning)]
        public void ItemLocationAssignmentCannotBeDeletedWithPhysicalItemsLeftInTheLocation(string operation, string itemLocationAssignment)
        {
            WriteEvent(1037, operation, itemLocationAssignment);
        }

        /// <summary>
        /// The stock id is the only payload. The message text names CentralId literally, so
        /// renaming that key also needs this text updated.
        /// </summary>
        [Event(1038, Message = "Only satellite stocks can have CentralId foreign key. CentralId was specified for ({0})", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void OnlySatelliteStocksCanHaveCentralId(string stockId)
        {
            WriteEvent(1038, stockId);
        }

        /// <summary>
        /// {1} carries the actual type of the stock that was offered as central, as text.
        /// </summary>
        [Event(1039, Message = "Only central stocks can be specified for satellite stock. Stock {0} of type {1} was specified", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void OnlyCentralStocksCanBeSpecifiedAsCentralIdForSatelliteStock(string stockId, string stockType)
        {
            WriteEvent(1039, stockId, stockType);
        }

        /// <summary>
        /// In the template, {1} (the port) appears before {0} (the device). The permitted range is
        /// not logged.
        /// </summary>
        [Event(1040, Message = "Communication port specified as {1} is out of permitted range on location controlled storage device ({0})", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CommunicationPortIsOutOfPermittedRangeOnLocationControlledStorageDevice(string storageDevice, int port)
        {
            // (string, int) matches the typed WriteEvent(int, string, int) overload, so the port
            // is written as an integer without an array.
            WriteEvent(1040, storageDevice, port);
        }

        [Event(1041, Message = "Dimensions cannot be specified for other than open storage devices ({0})", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void DimensionsCannotBeSpecifiedForOtherThanOpenStorageDevices(string storageDevice)
        {
            WriteEvent(1041, storageDevice);
        }

        /// <summary>
        /// deviceType is the incoming value and originalDeviceType the stored one. Swapping them at
        /// the call site would invert the meaning of the text.
        /// </summary>
        [Event(1042, Message = "Storage device {0} cannot be updated because it has a different device type ({1}) than the existing ({2})", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void StorageDeviceCannotBeUpdatedDueToDifferentDeviceType(string storageDevice, string deviceType, string originalDeviceType)
        {
            WriteEvent(1042, storageDevice, deviceType, originalDeviceType);
        }

        /// <summary>
        /// The order is stored type, then new type, matching "in Db is of type {1}" followed by "by
        /// item of type {2}".
        /// </summary>
        [Event(1043, Message = "Item {0} in Db is of type {1} and cannot be updated by item of type {2}", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotUpdateItemsOfDifferentTypes(string itemName, string originalItemType, string newItemType)
        {
            WriteEvent(1043, itemName, originalItemType, newItemType);
        }

        [Event(1044, Message = "Item {0} in Db has serialization flag set to {1} while the update specifies serialization set to {2}", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotUpdateItemsOfDifferentSerializability(string itemName, bool originalSerializability, bool newSerializability)
        {
            // A string and two bools have no typed overload, so this call goes through params
            // object[] and boxes both flags. They are recorded as boolean fields.
            WriteEvent(1044, itemName, originalSerializability, newSerializability);
        }

        /// <summary>
        /// {1} is the status the caller tried to return to. The current status is not logged.
        /// </summary>
        [Event(1045, Message = "Cannot change status of item {0} back to {1}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotChangeItemStatusBackTo(string itemName, string status)
        {
            WriteEvent(1045, itemName, status);
        }

        /// <summary>
        /// The numbering jumps from 1045 to 1100 here, and the serialized-item and cost-allocation
        /// warnings continue from 1100.
        /// </summary>
        [Event(1100, Message = "[{0}] Cannot create serialized item ({1}) without item.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotCreateSerializedItemInstanceWithoutItem(string operation, string serializedItem)
        {
            WriteEvent(1100, operation, serializedItem);
        }

        /// <summary>
        /// {2} appears before {1}: the missing item id is named first even though it is the last
        /// argument. The same holds for 1102.
        /// </summary>
        [Event(1101, Message = "[{0}] Cannot find item id = {2} for serialized item assignment {1}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotFindItemForSerializedItemInstance(string operation, string serializedItem, string itemId)
        {
            WriteEvent(1101, operation, serializedItem, itemId);
        }

        [Event(1102, Message = "[{0}] Cannot find stock location id = {2} for serialized item assignment {1}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotFindLocationForSerializedItemInstance(string operation, string serializedItem, string locationId)
        {
            WriteEvent(1102, operation, serializedItem, locationId);
        }

        [Event(1103, Message = "[{0}] The item {1} cannot be with negative standard costs.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotHaveItemWithNegativeStandardCosts(string operation, string serializedItem)
        {
            WriteEvent(1103, operation, serializedItem);
        }

        /// <summary>
        /// No operation prefix. {0} is the entity and {1} the expected count, written through the
        /// typed (string, int) overload.
        /// </summary>
        [Event(1104, Message = "Quantity ({1}) for {0} must be equal to number of serialized items picked.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void QuantityMustBeEqualToNumberOfSerializedItems(string entity, int quantity)
        {
            WriteEvent(1104, entity, quantity);
        }

        /// <summary>
        /// serialNumbers is a single string, so any joining of several serial numbers happens at
        /// the caller before this call.
        /// </summary>
        [Event(1105, Message = "Cannot pick serialized item id={0} with serial numbers {1}, either is locked for service or not available on the selected location {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotPickNonExistentSerializedItem(string itemId, string serialNumbers, string location)
        {
            WriteEvent(1105, itemId, serialNumbers, location);
        }

        /// <summary>
        /// Events 1106 to 1108 set no Level, Task or Tags. They take the EventAttribute defaults
        /// instead of Warning and stay outside ValidationTask.
        /// </summary>
        [Event(1106, Message = "[{0}] Cannot find CA definition (id={1}) for the relation to {2}.")]
        public void CannotFindCaDefinitionForRelation(string operation, string definitionId, string entityId)
        {
            WriteEvent(1106, operation, definitionId, entityId);
        }


        /// <summary>
        /// Same unset level, task and tags as 1106. {1} is the cost-allocation entity and {2} the
        /// user id that was not found.
        /// </summary>
        [Event(1107, Message = "[{0}] Cannot create relation from {1} to non existent user (id={2}).")]
        public void CannotCreateRelationFromCaDefinitionToUser(string operation, string ca, string userId)
        {
            WriteEvent(1107, operation, ca, userId);
        }

        
        /// <summary>
        /// Mirrors 1107, with the user group id in place of the user id.
        /// </summary>
        [Event(1108, Message = "[{0}] Cannot create relation from {1} to non existent user group (id={2}).")]
        public void CannotCreateRelationFromCaDefinitionToUserGroup(string operation, string ca, string userGroupId)
        {
            WriteEvent(1108, operation, ca, userGroupId);
        }

        /// <summary>
        /// The limit of eight is fixed in the message text and not passed as an argument, so the
        /// text must be edited if the reported limit changes.
        /// </summary>
        [Event(1109, Message = "Maximum number of eight cost allocation levels is allowed.", Level = EventLevel.Warning, Task = ValidationTask)]
        public void MaximumEightLevelsAllowed()
        {
            WriteEvent(1109);
        }
        
        /// <summary>
        /// No payload. The two array lengths that disagree are not logged.
        /// </summary>
        [Event(1110, Message = "Array length inconsistency of cost allocation structures and values.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CostAllocationStrucutresAndValuesArrayLengthIncosistency()
        {
            WriteEvent(1110);
        }

        /// <summary>
        /// Three strings use the typed overload. The order is serial number, then item, matching
        /// the template.
        /// </summary>
        [Event(1111, Message = "[{0}] Serial number {1} is not unique for the item {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void SerialNumberIsNotUnique(string operation, string serialNumber, string item)
        {
            WriteEvent(1111, operation, serialNumber, item);
        }

        /// <summary>
        /// 1112 and 1113 both identify the step only by the costAllocationLevel string supplied by
        /// the caller.
        /// </summary>
        [Event(1112, Message = "Cannot remove cost allocation step {0} with existing instances.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotRemoveCostAllocationStepWithExistingInstances(string costAllocationLevel)
        {
            WriteEvent(1112, costAllocationLevel);
        }

        [Event(1113, Message = "Cannot change cost allocation step {0} order with existing instances.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotChangeStepOrderWithDefinedInstances(string costAllocationLevel)
        {
            WriteEvent(1113, costAllocationLevel);
        }

        /// <summary>
        /// 1114 and 1115 report missing references for a unit. Each carries the id that could not
        /// be resolved as {1} and the unit as {2}.
        /// </summary>
        [Event(1114, Message = "[{0}] Missing cost allocation definition id {1} for unit {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void MissingCostAllocationDefinitionForUnit(string operation, string definitionId, string unit)
        {
            WriteEvent(1114, operation, definitionId, unit);
        }

        [Event(1115, Message = "[{0}] Missing cost allocation parent unit id {1} for unit {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void MissingCostAllocationParentUnit(string operation, string unitId, string unit)
        {
            WriteEvent(1115, operation, unitId, unit);
        }

        /// <summary>
        /// A unit with no parent is expected to sit on the first step; this event records only the
        /// unit that broke that rule.
        /// </summary>
        [Event(1116, Message = "[{0}] Cost allocation unit {1} without parent must be assigned to the first step.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CostAllocationInstanceWithoutParentMustBeAssignedToTheFirstStep(string operation, string unit)
        {
            WriteEvent(1116, operation, unit);
        }

        [Event(1117, Message = "[{0}] Cost allocation unit {1} must be assigned to hierarchy step.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CostAllocationInstanceMustBeAssignedToHiearchyStep(string operation, string unit)
        {
            WriteEvent(1117, operation, unit);
        }

        /// <summary>
        /// {1} is the parent unit and {2} the current unit. The step numbers themselves are not
        /// part of the payload.
        /// </summary>
        [Event(1118, Message = "[{0}] Parent unit level of the cost allocation {1} must be directly before level of current cost allocation {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ParentUnitLevelMustBeDirectlyBeforeCurrentUnitLevel(string operation, string parentUnit, string unit)
        {
            WriteEvent(1118, operation, parentUnit, unit);
        }

        /// <summary>
        /// Two strings and two ints have no typed overload, so this call uses the params object[]
        /// path and the bounds stay integers.
        /// </summary>
        [Event(1119, Message = "[{0}] Level order of {1} cannot be outside of allowed bounds from {2} to {3}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void LevelOrderOutOfTheBounds(string operation, string unit, int lowerBound, int upperBound)
        {
            // With unit "U" and bounds 1 and 8, the text reads "[op] Level order of U cannot be
            // outside of allowed bounds from 1 to 8."
            WriteEvent(1119, operation, unit, lowerBound, upperBound);
        }

        /// <summary>
        /// Events 1120 to 1123 each describe one missing or rejected part of an uploaded thumbnail,
        /// with the thumbnail as {0}. Only 1123 adds a second value.
        /// </summary>
        [Event(1120, Message = "Missing entity id for uploaded thumbnail {0}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void MissingEntityIdForUploadedThumbnail(string entityThumbnail)
        {
            WriteEvent(1120, entityThumbnail);
        }

        [Event(1121, Message = "Missing entity type for uploaded thumbnail {0}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void MissingEntityTypeForUploadedThumbnail(string entityThumbnail)
        {
            WriteEvent(1121, entityThumbnail);
        }

        [Event(1122, Message = "Missing content for uploaded thumbnail {0}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void MissingContentForUploadedThumbnail(string entityThumbnail)
        {
            WriteEvent(1122, entityThumbnail);
        }

        /// <summary>
        /// {1}, the extension, is printed before {0}. The set of supported extensions is not
        /// logged.
        /// </summary>
        [Event(1123, Message = "Unsupported extension {1} for uploaded thumbnail {0}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void UnsupportedExtensionForUploadedThumbnail(string entityThumbnail, string extension)
        {
            WriteEvent(1123, entityThumbnail, extension);
        }

        /// <summary>
        /// 1124 to 1126 are existence checks for a level, a definition and an item. Each uses
        /// TagOne and has the missing id as its only payload.
        /// </summary>
        [Event(1124, Message = "Non existent cost allocation level (step) of id = {0}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void NonExistentCostAllocationLevel(string levelId)
        {
            WriteEvent(1124, levelId);
        }

        [Event(1125, Message = "Non existent cost allocation definition of id = {0}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void NonExistentCostAllocationDefinition(string definitionId)
        {
            WriteEvent(1125, definitionId);
        }

        [Event(1126, Message = "Non existent item of id = {0}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void NonExistentItem(string itemId)
        {
            WriteEvent(1126, itemId);
        }

        /// <summary>
        /// Five strings take the params object[] path. There is no space between the "[{0}]" prefix
        /// and the text, so the output reads "[op]Quantity ...".
        /// </summary>
        [Event(1127, Message = "[{0}]Quantity {2} for list {1} must be greater or equal than scrapped {3} plus restock {4} Quantity.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void QuantityMustBeGreaterThanScrappedPlusRestockQuantity(string operation, string list, string sentQuantity, string scrappedQuantity, string restockQuantity)
        {
            // The quantities are strings, so this event only reports the comparison. With list
            // "L", sent "5", scrapped "3" and restock "4", the text is "[op]Quantity 5 for list L
            // must be greater or equal than scrapped 3 plus restock 4 Quantity."
            WriteEvent(1127, operation, list, sentQuantity, scrappedQuantity, restockQuantity);
        }

        /// <summary>
        /// Has no Tags. {1} is the entity being linked and {2} the entity it is already related to,
        /// in the same order as the arguments.
        /// </summary>
        [Event(1128, Message = "[{0}] Entity {1} is already in the relation with entity {2}.", Level = EventLevel.Warning, Task = ValidationTask)]
        public void EntityAlreadyInTheRelation(string operation, string entity, string parentEntity)
        {
            WriteEvent(1128, operation, entity, parentEntity);
        }
    }
}
