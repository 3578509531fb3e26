/*
 * Declares one part of the stock event source: one method per business rule that stock code can
 * report as broken. Each method is tied by an Event attribute to a numeric id, a message template,
 * a level and usually a task and tags. A caller passes the operation, entity names, ids or
 * quantities involved, and the method forwards them unchanged to WriteEvent under the same id.
 * Listeners then get a structured payload and can render the message by filling each {n}
 * placeholder from the payload value at that position. The methods share no state and need no call
 * order; their one shared rule is that every id used here appears once and matches between
 * attribute and WriteEvent call.
 */
using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using EventTags = Eldatix.TorvaNia.Stock.Crosscutting.StockEventSource.Tags;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        /// <summary>
        /// Warning level lets a listener enabled at Warning or a more verbose level receive this
        /// event. The single placeholder {0} takes the first payload value, the document argument.
        /// </summary>
        [Event(1129, Message = "Only document name and SFI flag can be changed during document {0} update.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void OnlyNameAndSfiFlagCanBeChangedDuringDocumentUpdate(string document)
        {
            // The id passed here must equal the 1129 in the attribute. EventSource looks up the
            // event's metadata by this number, so changing one without the other breaks the event.
            WriteEvent(1129, document);
        }

        [Event(1130, Message = "External document {0} cannot have a stream.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void ExternalDocumentsCannotHaveStreams(string document)
        {
            WriteEvent(1130, document);
        }

        /// <summary>
        /// Together with 1130, reports the two sides of the stream rule: an external document must
        /// not have a stream and an internal one must.
        /// </summary>
        [Event(1131, Message = "Internal document {0} must have a stream.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void InternalDocumentsMustHaveStreams(string document)
        {
            WriteEvent(1131, document);
        }

        /// <summary>
        /// The three strings map to {0}, {1} and {2} in declaration order, so the new document, the
        /// conflicting one and the item id appear in that order in the rendered text.
        /// </summary>
        [Event(1132, Message = "Only one document per type (different from other) allowed. New {0}, conflicting {1} (itemId '{2}').", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void OnlyOneDocumentPerTypeOtherThanOtherIsAllowed(string document, string conflictingDocument,
            string itemId)
        {
            // Arguments are passed in the same order as the parameters. EventSource names payload
            // fields after the method parameters, so reordering them here would put values under
            // the wrong field names.
            WriteEvent(1132, document, conflictingDocument, itemId);
        }

        [Event(1133, Message = "External document {0} must be of type 'Other'.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void ExternalDocumentsMustBeOfTypeOther(string document)
        {
            WriteEvent(1133, document);
        }

        /// <summary>
        /// Operation-prefixed events put the caller's operation name in {0}, shown in brackets
        /// before the text. The same event id can then be written from several operations and still
        /// be told apart.
        /// </summary>
        [Event(1134, Message = "[{0}] Cannot use pricing per time in CA for item {1} when CAs are disabled in settings.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void CannotUsePricingPerTimeInCaWhenCaAreDisabled(string operation, string item)
        {
            WriteEvent(1134, operation, item);
        }

        /// <summary>
        /// Tags is a bit field attached to the event for listeners to read or filter on; the value
        /// comes through the alias from the nested Tags type.
        /// </summary>
        [Event(1135, Message = "[{0}] Non existent item category of id = {1}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, 
            Tags = EventTags.Id)]
        public void NonExistentItemCategory(string operation, string itemCategoryId)
        {
            WriteEvent(1135, operation, itemCategoryId);
        }

        [Event(1136, Message = "[{0}] Item category {1} must have a name.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, 
            Tags = EventTags.Name)]
        public void ItemCategoryMustHaveName(string operation, string itemCategory)
        {
            WriteEvent(1136, operation, itemCategory);
        }

        [Event(1137, Message = "Item category {0} cannot be deleted because of assigned items.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void CannotDeleteItemCategoryWithItemsAssigned(string itemCategory)
        {
            WriteEvent(1137, itemCategory);
        }

        /// <summary>
        /// Placeholders are positional, not ordered by where they sit in the text: {1} is the
        /// second parameter, vendorId, and {0} the first, item. A call with item "A" and vendorId
        /// "7" renders as "Restock without order is disallowed by vendor (7) settings for the item
        /// A."
        /// </summary>
        [Event(1138, Message = "Restock without order is disallowed by vendor ({1}) settings for the item {0}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Id)]
        public void RestockWithoutOrderIsDisallowed(string item, string vendorId)
        {
            WriteEvent(1138, item, vendorId);
        }

        /// <summary>
        /// The quantity arrives as a string and fills {2}, after the entity in {1}. With operation
        /// "Update", entity "X" and quantity "0" the text reads "[Update] Quantity 0 cannot be less
        /// or equal than zero for X."
        /// </summary>
        [Event(1139, Message = "[{0}] Quantity {2} cannot be less or equal than zero for {1}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, 
            Tags = EventTags.Name)]
        public void MaxQuantityCannotBeLessOrEqualThanZero(string operation, string entity, string quantity)
        {
            WriteEvent(1139, operation, entity, quantity);
        }

        [Event(1140, Message = "[{0}] Cannot asssign item (id={1}) in state obsolete for assignment from {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, 
            Tags = EventTags.Id)]
        public void CannotAssignObsoleteItem(string operation, string itemId, string from)
        {
            WriteEvent(1140, operation, itemId, from);
        }

        [Event(1141, Message = "Item ({0}) in state other than release is disallowed for restock", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, 
            Tags = EventTags.Id)]
        public void RestockWitItemInStateOtherThanReleaseIsDisallowed(string item)
        {
            WriteEvent(1141, item);
        }

        /// <summary>
        /// Events 1142 and 1143 share one shape: an item outside the release, outgoing or phaseOut
        /// states, with the pick or return reference in {2}.
        /// </summary>
        [Event(1142, Message = "[{0}] Item (id={1}) in state other than release, outgoing or phaseOut is disallowed for pick ({2}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Id)]
        public void PickWitItemInStateOtherThanReleaseOrOutgoingIsDisallowed(string operation, string itemId, string pick)
        {
            WriteEvent(1142, operation, itemId, pick);
        }

        [Event(1143, Message = "[{0}] Item (id={1}) in state other than release, outgoing or phaseOut is disallowed for return ({2}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Id)]
        public void ReturnWithItemInStateOtherThanReleaseOrOutgoingIsDisallowed(string operation, string itemId, string ret)
        {
            WriteEvent(1143, operation, itemId, ret);
        }

        /// <summary>
        /// {1} is the action within the operation, so the message names both the outer operation in
        /// brackets and the step that needed serial numbers.
        /// </summary>
        [Event(1144, Message = "[{0}] Operation {1} with serialized item {2} cannot be finished without serial numbers.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void CannotOperateSerializedItemWithoutSerialNumber(string operation, string action, string item)
        {
            WriteEvent(1144, operation, action, item);
        }

        /// <summary>
        /// Serial numbers travel as one string in {1}, so several numbers must already be combined
        /// into it before the call.
        /// </summary>
        [Event(1145, Message = "[{0}] Serial number(s) {1} are invalid for the item {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void SerialNumberIsInvalidForItem(string operation, string serialNumbers, string item)
        {
            WriteEvent(1145, operation, serialNumbers, item);
        }

        [Event(1146, Message = "[{0}] Serial number(s) {1} are not assigned to the location {2} for the item {3}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void SerialNumberIsNotAssignedToTheLocation(string operation, string serialNumbers, string location, string item)
        {
            // Four string arguments go beyond the typed WriteEvent overloads, which stop at three
            // strings. This call therefore binds to the params object[] overload and allocates an
            // array for each event.
            WriteEvent(1146, operation, serialNumbers, location, item);
        }

        [Event(1147, Message = "[{0}] Serial number(s) {1} are already assigned to the location {2} for the item {3}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void SerialNumberIsAlreadyAssignedToTheLocation(string operation, string serialNumbers, string location, string item)
        {
            WriteEvent(1147, operation, serialNumbers, location, item);
        }

        /// <summary>
        /// Quantity is an int here, so it is carried as an integer payload field and formatted into
        /// {2} only when the message is rendered.
        /// </summary>
        [Event(1148, Message = "[{0}] Serialized item {1} cannot have quantity {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void CannotHaveQuantityForSerializedItems(string operation, string item, int quantity)
        {
            // No typed WriteEvent overload takes (string, string, int), so this goes through
            // params object[] with the int boxed.
            WriteEvent(1148, operation, item, quantity);
        }

        /// <summary>
        /// Mirrors 1148 for defined items. The two differ only in id and wording, so listeners tell
        /// them apart by id.
        /// </summary>
        [Event(1149, Message = "[{0}] Defined item {1} cannot have quantity {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void CannotHaveQuantityForDefinedItems(string operation, string item, int quantity)
        {
            WriteEvent(1149, operation, item, quantity);
        }

        [Event(1150, Message = "[{0}] Missing location assignment id = {1} for inventory item {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void MissingLocationAssignmentForTheInventory(string operation, string itemLocationAssignmentId, string inventoryItem)
        {
            WriteEvent(1150, operation, itemLocationAssignmentId, inventoryItem);
        }

        [Event(1151, Message = "[{0}] Defined item {1} cannot be inventarized.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void DefinedItemCannotBeInventarized(string operation, string inventoryItem)
        {
            WriteEvent(1151, operation, inventoryItem);
        }

        /// <summary>
        /// Takes no operation argument, so the message has no bracket prefix and {0} is the item.
        /// </summary>
        [Event(1152, Message = "Item {0} cannot be returned to the cost allocation {1} because it was picked for different cost allocation.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void CannotReturnItemBecauseCostAllocation(string item, string costAllocation)
        {
            WriteEvent(1152, item, costAllocation);
        }

        /// <summary>
        /// Events 1153 and 1154 are the two sides of one rule: min quantity must not be set for a
        /// non-durable item and must be set for a durable one. Both put the item in {1} and the
        /// quantity in {2}.
        /// </summary>
        [Event(1153, Message = "[{0}] Min Quantity ({2}) cannot be set for not durable item (id={1}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Id)]
        public void MinQuantityCannotBeSetForNotDurableItem(string operation, string item, string minQuantity)
        {
            WriteEvent(1153, operation, item, minQuantity);
        }

        [Event(1154, Message = "[{0}] Min Quantity ({2}) must be set for durable item (id={1}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Id)]
        public void MinQuantityMustBeSetForDurableItem(string operation, string item, string minQuantity)
        {
            WriteEvent(1154, operation, item, minQuantity);
        }

        [Event(1155, Message = "Only one assignment of item {0} is allowed on location {1}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void OnlyOneAssignmentPerItemIsAllowedToSingleLocation(string location, string item)
        {
            WriteEvent(1155, location, item);
        }

        /// <summary>
        /// The default quantity is an int placed in {1} next to the pick name in {0}.
        /// </summary>
        [Event(1156, Message = "Pick {0} quantity cannot be different from default pick quantity {1}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void PickQuantityCannotBeChangedFromDefault(string pick, int defaultQuantity)
        {
            // (string, int) matches the typed WriteEvent(int, string, int) overload, so no object
            // array is allocated.
            WriteEvent(1156, pick, defaultQuantity);
        }

        /// <summary>
        /// Package quantity is passed as a string here, unlike the int quantities of 1165 and 1166.
        /// </summary>
        [Event(1157, Message = "Pick {0} quantity must be multiple of package quantity {1} for item {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void PickQuantityMustBeMultipleOfPackageQuantity(string pick, string packageQuantity, string item)
        {
            WriteEvent(1157, pick, packageQuantity, item);
        }

        /// <summary>
        /// Unlike the surrounding events, this one is Informational under the OutOfRange task. A
        /// listener enabled only at Warning level does not receive it.
        /// </summary>
        [Event(1158, Message = "[{0}] requested quantity for transfer list item {1} cannot be less or equal than zero.", Level = EventLevel.Informational, Task = Task.OutOfRange)]
        public void RequestedQuantityCannotBeLessOrEqualThanZero(string operation, string transferListItem)
        {
            WriteEvent(1158, operation, transferListItem);
        }

        /// <summary>
        /// Same Informational level and OutOfRange task as 1158; only the operation name is
        /// recorded.
        /// </summary>
        [Event(1159, Message = "[{0}] Coil storage devices cannot handle service or recycling.", Level = EventLevel.Informational, Task = Task.OutOfRange)]
        public void CoilStorageDevicesCannotHandleServiceOrRecycling(string operation)
        {
            WriteEvent(1159, operation);
        }

        /// <summary>
        /// The text names {1} before {0}: the item from the second argument comes first, then the
        /// location from the first.
        /// </summary>
        [Event(1160, Message = "Assignment of item {1} to location {0} does not exist.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation,
            Tags = EventTags.Name)]
        public void AssignmentDoesNotExist(string location, string item)
        {
            WriteEvent(1160, location, item);
        }

        /// <summary>
        /// Events 1161, 1162 and 1168 to 1171 share the form "[operation] Failed because entity [x]
        /// has assigned ... [list]". assignedEntities is a single string holding whatever list the
        /// caller built.
        /// </summary>
        [Event(1161, Message = "[{0}] Failed because stock [{1}] has assigned opened orders [{2}].", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void CannotDeleteStockWithOrderOpened(string operation, string entity, string assignedEntities)
        {
            WriteEvent(1161, operation, entity, assignedEntities);
        }

        [Event(1162, Message = "[{0}] Failed because item [{1}] has assigned opened orders [{2}].", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void CannotDeleteItemWithOrderOpened(string operation, string entity, string assignedEntities)
        {
            WriteEvent(1162, operation, entity, assignedEntities);
        }

        [Event(1163, Message = "[{0}] Cannot make non-durable item {1} serialized.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void CannotMakeNonDurableItemSerialized(string operation, string item)
        {
            WriteEvent(1163, operation, item);
        }

        /// <summary>
        /// (string, int, int) binds to the typed WriteEvent(int, string, int, int) overload, so
        /// both quantities stay unboxed integers in the payload.
        /// </summary>
        [Event(1164, Message = "[{0}] Quantity {1} must be less or equal than maximum quantity {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void QuantityMustBeLessOrEqualToMaxQuantity(string operation, int quantity, int maxQuantity)
        {
            WriteEvent(1164, operation, quantity, maxQuantity);
        }

        /// <summary>
        /// {1} and {2} come before {0} in the text. With quantity 3, packageQuantity 10 and item
        /// "B" it renders "Package quantity 10 must be restocked for item B instead of 3."
        /// </summary>
        [Event(1165, Message = "Package quantity {1} must be restocked for item {2} instead of {0}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void PackageQuantityMustBeRestockedForCoilStorageDevice(int quantity, int packageQuantity, string item)
        {
            // (int, int, string) has no typed overload, so the call goes through params object[]
            // and boxes both ints.
            WriteEvent(1165, quantity, packageQuantity, item);
        }

        /// <summary>
        /// Same argument layout and placeholder order as 1165, for the inventory case on a coil
        /// storage device.
        /// </summary>
        [Event(1166, Message = "Package quantity {1} must be set during inventory for item {2} on coil storage device instead of {0}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void PackageQuantityMustBeSetDuringInventoryForCoilStorageDevice(int quantity, int packageQuantity, string item)
        {
            WriteEvent(1166, quantity, packageQuantity, item);
        }

        [Event(1167, Message = "Package quantity of item {0} cannot be changed when assigned to coil storage device {1}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void CannotChangePackageQuantityForItemsAssignedToCoilStorageDevice(string item, string storageDevice)
        {
            WriteEvent(1167, item, storageDevice);
        }

        [Event(1168, Message = "[{0}] Failed because stock [{1}] has assigned service lists [{2}].", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void CannotDeleteStockWithExistingServiceList(string operation, string entity, string assignedEntities)
        {
            WriteEvent(1168, operation, entity, assignedEntities);
        }

        [Event(1169, Message = "[{0}] Failed because stock [{1}] has assigned transfer lists [{2}].", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void CannotDeleteStockWithExistingTranferList(string operation, string entity, string assignedEntities)
        {
            WriteEvent(1169, operation, entity, assignedEntities);
        }

        [Event(1170, Message = "[{0}] Failed because device [{1}] has assigned service lists [{2}].", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void CannotDeleteDeviceWithExistingServiceList(string operation, string entity, string assignedEntities)
        {
            WriteEvent(1170, operation, entity, assignedEntities);
        }


        [Event(1171, Message = "[{0}] Failed because device [{1}] has assigned transfer lists [{2}].", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void CannotDeleteDeviceWithExistingTranferList(string operation, string entity, string assignedEntities)
        {
            WriteEvent(1171, operation, entity, assignedEntities);
        }

        /// <summary>
        /// Only the list name and the total are recorded. The physical and locked quantities that
        /// make up the limit are not part of the payload.
        /// </summary>
        [Event(1172, Message = "Item quantity [{1}] for list {0} must be less or equal than physical quantity on service locations plus quantity of serialized items locked for service.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Name)]
        public void TotalQuantityMustBeLessOrEqualThanMaximalIQuantityForService(string order, string totalQuantity)
        {
            WriteEvent(1172, order, totalQuantity);
        }

        [Event(1173, Message = "[{0}] Item device assignment does not exist for item {1} and device {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Name)]
        public void ItemDeviceAssignmentDoesNotExist(string operation, string item, string device)
        {
            WriteEvent(1173, operation, item, device);
        }

        [Event(1174, Message = "Item {0} is already assigned to location {1} with rule {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Name)]
        public void ItemAlreadyAssignedToTheLocation(string item, string location, string rule)
        {
            WriteEvent(1174, item, location, rule);
        }

        [Event(1175, Message = "Item {0} is already assigned to device {1}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Name)]
        public void ItemAlreadyAssignedToTheDevice(string item, string device)
        {
            WriteEvent(1175, item, device);
        }

        [Event(1176, Message = "[{0}] Changes of {1} cannot be performed within the not locked device {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Name)]
        public void CannotPerformChangesWithinNotLockedDevice(string operation, string entity, string device )
        {
            WriteEvent(1176, operation, entity, device);
        }

        /// <summary>
        /// Events 1177 and 1178 both report a scrap request with the scrap reference in {2}: the
        /// first when the item is not found, the second when it is not durable.
        /// </summary>
        [Event(1177, Message = "[{0}] Cannot find item (id={1}) for scrap ({2}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Id)]
        public void CannotFindItemForScrap(string operation, string itemId, string scrap)
        {
            WriteEvent(1177, operation, itemId, scrap);
        }

        [Event(1178, Message = "[{0}] Cannot scrap no durable item (id={1}) for scrap ({2}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Id)]
        public void CannotScrapNoDurableItem(string operation, string itemId, string scrap)
        {
            WriteEvent(1178, operation, itemId, scrap);
        }

        [Event(1179, Message = "[{0}] Cannot find device of entity ({1}) (id={2}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Id)]
        public void CannotFindDeviceForEntity(string operation, string entityName, string entityId)
        {
            WriteEvent(1179, operation, entityName, entityId);
        }

        /// <summary>
        /// Events 1180 to 1193, except 1185, set no Level, Task or Tags. They take the
        /// EventAttribute defaults instead of Warning and BusinessRuleViolation.
        /// </summary>
        [Event(1180, Message = "[{0}] Having value {1} of property {2} for entity {3} is unsupported by current installation type.")]
        public void UnsupportedPropertyValueForCurrentInstallationType(string operation, string value, string property, string entity)
        {
            // Four strings again exceed the typed overloads, so this goes through the params
            // object[] overload.
            WriteEvent(1180, operation, value, property, entity);
        }

        [Event(1181, Message = "[{0}] {1} is disabled for current installation type.")]
        public void EntityDisabledForCurrentInstallationType(string operation, string entity)
        {
            WriteEvent(1181, operation, entity);
        }

        [Event(1182, Message = "[{0}] Stock location assignment rule {1} is disabled for current installation type.")]
        public void StockLocationAssignmentRuleDisabledForCurrentInstallationType(string operation, string locationRule)
        {
            WriteEvent(1182, operation, locationRule);
        }

        /// <summary>
        /// Takes no arguments and the message has no placeholders.
        /// </summary>
        [Event(1183, Message = "Scrap is not allowed by current installation type.")]
        public void ScrapIsNotAllowedByCurrentInstallationType()
        {
            // WriteEvent with only an id writes an event with an empty payload.
            WriteEvent(1183);
        }

        [Event(1184, Message = "Recycle is not allowed by current installation type.")]
        public void RecycleIsNotAllowedByCurrentInstallationType()
        {
            WriteEvent(1184);
        }

        /// <summary>
        /// Unlike its installation-type neighbours, this event carries Warning level, the
        /// BusinessRuleViolation task and the Id tag.
        /// </summary>
        [Event(1185, Message = "Item ({0}) in state other than release is disallowed for receive.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Id)]
        public void ReceiveWitItemInStateOtherThanReleaseIsDisallowed(string item)
        {
            WriteEvent(1185, item);
        }

        [Event(1186, Message = "Goods receive {0} for item action {1} is not allowed by current installation type.")]
        public void GoodsReceiveIsNotAllowedByCurrentInstallationType(string entity, string order)
        {
            WriteEvent(1186, entity, order);
        }

        [Event(1187, Message = "Item ({0}) assign to cost allocation ({1}) is not allowed by current installation type.")]
        public void ItemAssignToCostAllocationIsNotAllowedByCurrentInstallationType(string itemId, string costAllocationDefinitionId)
        {
            WriteEvent(1187, itemId, costAllocationDefinitionId);
        }

        [Event(1188, Message = "Setting {0} is disallowed by current installation type.")]
        public void SettingNotAllowedByCurrentInstallationType(string settingName)
        {
            WriteEvent(1188, settingName);
        }

        [Event(1189, Message = "Setting item notifications for {0} is not supported by current installation type.")]
        public void ItemNotificationsAreNotSupported(string item)
        {
            WriteEvent(1189, item);
        }

        [Event(1190, Message = "[{0}] Handle service for stock location ({1}) is disallowed by current installation type.")]
        public void HandleServiceIsNotAllowedByCurrentInstallationType(string operation, string stockLocation)
        {
            WriteEvent(1190, operation, stockLocation);
        }

        [Event(1191, Message = "[{0}] Consumable item {1} can be assigned only as not used.")]
        public void ConsumableItemCanBeAssignedOnlyAsNotUsed(string operation, string item)
        {
            WriteEvent(1191, operation, item);
        }

        [Event(1193, Message = "[{0}] Return to service location ({1}) is disabled by current installation type.")]
        public void ReturnToServiceLocationIsDisabledByCurrentInstallationType(string operation, string stockLocation)
        {
            WriteEvent(1193, operation, stockLocation);
        }

        /// <summary>
        /// The instance is identified by item id and serial number together, in {1} and {2}, with
        /// the service list in {3}; four strings, so params object[] again.
        /// </summary>
        [Event(1194, Message = "[{0}] Serialized item instance [itemId=({1}) SerialNumber=({2})] already exist in service list [{3}].", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void SerializedItemInstanceAlreadyExistInServiceList(string operation, string item, string serialNumber, string list)
        {
            WriteEvent(1194, operation, item, serialNumber, list);
        }

        /// <summary>
        /// Events 1195 and 1196 record only the lower bound that max quantity failed to exceed, not
        /// the max quantity itself.
        /// </summary>
        [Event(1195, Message = "[{0}] Max Quantity must be greater than min quantity ({1}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void MaxQuantityMustBeGreaterThanMinQuantity(string operation, string minQuantity)
        {
            WriteEvent(1195, operation, minQuantity);
        }

        [Event(1196, Message = "[{0}] Max Quantity must be greater than order point ({1}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void MaxQuantityMustBeGreaterThanOrderPoint(string operation, string orderPoint)
        {
            WriteEvent(1196, operation, orderPoint);
        }

        [Event(1197, Message = "[{0}] Non existent step type for cost allocation step ({1}).", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation)]
        public void NonExistentLevelType(string operation, string costAllocationLevel)
        {
            WriteEvent(1197, operation, costAllocationLevel);
        }

        /// <summary>
        /// Has no operation prefix; id and name fill the bracketed pair in parameter order.
        /// </summary>
        [Event(1198, Message = "Fixed cost allocation level type [Id=({0}) Name=({1})] cannot be changed.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Name)]
        public void FixedCostAllocationLevelTypeCannotBeChanged(string id, string name)
        {
            WriteEvent(1198, id, name);
        }

        [Event(1199, Message = "[{0}] Item with id = {1} in spare part relation cannot be found.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Id)]
        public void ItemInSparePartRelationDoesNotExist(string operation, string itemId)
        {
            WriteEvent(1199, operation, itemId);
        }

        /// <summary>
        /// The text names {2}, the level id, as the step that was not found, and {1}, the
        /// definition, after it.
        /// </summary>
        [Event(1200, Message = "[{0}] Linked cost allocation step of id {2} does not exists for definition {1}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Id)]
        public void LinkedCostAllocationStepDoesNotExists(string operation, string definition, string levelId)
        {
            WriteEvent(1200, operation, definition, levelId);
        }

        [Event(1201, Message = "[{0}] Required custom field for cost allocation step type {1} is missing.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Name)]
        public void RequiredCustomFieldForStepTypeIsMissing(string operation, string stepType)
        {
            WriteEvent(1201, operation, stepType);
        }

        /// <summary>
        /// With step "S2", conflicting "S1" and order 3 it renders "When specified step order must
        /// be unique for cost allocation step S2, conflicting S1, order value = 3."
        /// </summary>
        [Event(1202, Message = "When specified step order must be unique for cost allocation step {0}, conflicting {1}, order value = {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Name)]
        public void OrderStepMustBeUniqueWhenSpecified(string step, string conflictingStep, int order)
        {
            // (string, string, int) matches no typed overload, so order is boxed into the params
            // array.
            WriteEvent(1202, step, conflictingStep, order);
        }

        /// <summary>
        /// Culture codes are plain strings: the existing code fills {0} and the requested one {1},
        /// followed by the item in {2}.
        /// </summary>
        [Event(1203, Message = "Cannot change language {0} to {1} during translation update for item {2}.", Level = EventLevel.Warning, Task = Task.BusinessRuleViolation, Tags = EventTags.Name)]
        public void CannotChangeLanguageDuringTranslationUpdate(string existingCultureCode, string cultureCode, string item)
        {
            WriteEvent(1203, existingCultureCode, cultureCode, item);
        }
    }
}
