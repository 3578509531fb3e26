/*
 * Defines warning-level validation events for stock rules on lot numbers, custom fields and their
 * list items, storage devices and smart locks, tray locations, spare parts and pick list cost
 * allocation definitions. Each [Event] method writes one event whose positional payload matches
 * its parameters, and its Message template turns that payload into readable text. The [NonEvent]
 * overloads take domain objects and reduce them to strings or plain values. They then forward to
 * the event method of the same name, so callers can report a failure without formatting arguments
 * first. No state is kept beyond the EventSource itself.
 */
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        #region Lot number and custom field events

        /// <summary>
        /// Each event ID here must be unique within this source and must equal the first argument
        /// passed to WriteEvent in the method body. If they differ, EventSource reports an error
        /// for the event instead of logging it. Message placeholders index the method parameters by
        /// position, so here {0} is customerId and {3} is item. Task is ValidationTask and Tags
        /// is TagEight for most events in this file.
        /// </summary>
        [Event(1646, Message = "{0}/[{1}] Lot number must be specified in location assignment '{2}' if is tracked by item '{3}'.",
            Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void LotNumberMissing(int customerId, string operation, string entity, string item)
        {
            // The payload order passed here is the order of the method parameters, and EventSource
            // maps payload fields to parameter names by position. Reordering these arguments
            // without reordering the parameters would mislabel the fields. Example:
            // LotNumberMissing(5, "Create", "A1", "BOLT") is logged as "5/[Create] Lot number must
            // be specified in location assignment 'A1' if is tracked by item 'BOLT'."
            WriteEvent(1646, customerId, operation, entity, item);
        }

        /// <summary>
        /// The serial numbers arrive as one string, so when several are involved the caller must
        /// combine them before the call; the event records them as a single field.
        /// </summary>
        [Event(1647, Message = "{0}/[{1}] Lot number must be specified for serial number(s) '{2}' and item '{3}'.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void LotNumberMissingInSerialInstance(int customerId, string operation, string serialNo, string item)
        {
            WriteEvent(1647, customerId, operation, serialNo, item);
        }

        /// <summary>
        /// The template shows {5} before {2} to {4}, so the lot numbers lead the text while item,
        /// location and rule follow as a tuple. Placeholder order in the message is free because
        /// each placeholder points at a parameter, not at a position in the text.
        /// </summary>
        [Event(1648, Message = "{0}/[{1}] Multiple lot numbers ({5}) are not allowed for location assignment ({2}, {3}, {4}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void MultipleLotNumbersInLocationAssignment(int customerId, string operation, string item, string location, string rule, string lotNumbers)
        {
            // Arguments stay in declaration order even though the message reads them out of order.
            // With (3, "Update", "BOLT", "L1", "Any", "A,B") the text is "3/[Update] Multiple lot
            // numbers (A,B) are not allowed for location assignment (BOLT, L1, Any)."
            WriteEvent(1648, customerId, operation, item, location, rule, lotNumbers);
        }

        [Event(1649, Message = "{0}/[{1}] Cannot assign lot number '{2}' into location assignment '{3}'.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void LotNumberNotValid(int customerId, string operation, string lotNumber, string assignmentId)
        {
            // lotNumber and assignmentId are both plain strings, so the caller decides how the
            // assignment is identified in the log.
            WriteEvent(1649, customerId, operation, lotNumber, assignmentId);
        }

        [Event(1650, Message = "{0}/[{1}] Inventory must provide lot number for item '{2}' (inventory assignment '{3}').", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void LotNumberMissingInLocationInventory(int customerId, string operation, string itemId, string inventoryAssignment)
        {
            // Reached directly with strings and also through the overload taking an
            // InventoryItemAssignment, which logs that object's ToString text as the fourth field.
            WriteEvent(1650, customerId, operation, itemId, inventoryAssignment);
        }

        /// <summary>
        /// Unlike most events here this one has no customerId, so {0} is the operation and the
        /// three values forming the duplicate combination are {1} to {3}.
        /// </summary>
        [Event(1651, Message = "[{0}] IPAddress '{1}', Lift No '{2}' and Access Point No '{3}' combination is not unique on storage device ({4})",
            Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void IPAddressLiftNoAccessPointNoMustBeUniqueWithinDevice(
            string operation, string ipAddress, string liftNo, int accessPointNo, string storageDevice)
        {
            // accessPointNo goes into the payload as an int, so listeners reading payload fields
            // get a number; only the formatted message turns it into digits. Example: ("Create",
            // "IP-A", "2", 4, "SD1") gives "[Create] IPAddress 'IP-A', Lift No '2' and Access
            // Point No '4' combination is not unique on storage device (SD1)".
            WriteEvent(1651, operation, ipAddress, liftNo, accessPointNo, storageDevice);
        }

        [Event(1652, Message = "{0}/[{1}] Translation cannot be null in item {2}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ItemTranslationCannotBeNull(int customerId, string operation, string item)
        {
            WriteEvent(1652, customerId, operation, item);
        }

        [Event(1653, Message = "{0}/[{1}] User was not found for device '{2}' ({3}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void UserNotFound(int customerId, string operation, string device, string roleName)
        {
            WriteEvent(1653, customerId, operation, device, roleName);
        }

        [Event(1654, Message = "{0}/[{1}] No enough quantity for withdraw operation (item '{2}', location {3}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void NotEnoughQuantityForWithdraw(int customerId, string operation, string item, string location)
        {
            WriteEvent(1654, customerId, operation, item, location);
        }

        [Event(1655, Message = "{0}/[{1}] Custom field non-unique name '{2}' for entity {3}", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFieldNonUniqueNamesAreDisallowed(int customerId, string operation, string existingName, string entity)
        {
            // existingName is printed in quotes and entity without quotes, so the log shows the
            // clashing name and the entity it was checked against.
            WriteEvent(1655, customerId, operation, existingName, entity);
        }

        [Event(1656, Message = "{0}/[{1}] Custom field {2} is mandatory (Id '{3}')", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFieldNameIsMandatory(int customerId, string operation, string fieldName, string customFieldId)
        {
            WriteEvent(1656, customerId, operation, fieldName, customFieldId);
        }

        [Event(1657, Message = "{0}/[{1}] Custom field Type cannot be changed to {2} (Id '{3}')", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFielTypeCannotBeChanged(int customerId, string operation, string requiredType, string customFieldId)
        {
            // requiredType is the type the change asked for, printed at {2}; the custom field ID
            // follows in parentheses.
            WriteEvent(1657, customerId, operation, requiredType, customFieldId);
        }

        /// <summary>
        /// No operation parameter here, so {1} is the entity, {2} the count, and the prefix has no
        /// "[...]" part. Example: (3, "Item", 50) gives "3/Max customFields count for entity Item
        /// is reached (No of items 50)".
        /// </summary>
        [Event(1658, Message = "{0}/Max customFields count for entity {1} is reached (No of items {2})", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void MaxCustomFieldsCountReached(int customerId, string entity, int currentCount)
        {
            WriteEvent(1658, customerId, entity, currentCount);
        }

        [Event(1659, Message = "{0}/[{1}] Boolean customField's value has to be mandatory (Id '{2}')", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void BooleanCustomFieldMandatory(int customerId, string operation, string customFieldId)
        {
            WriteEvent(1659, customerId, operation, customFieldId);
        }

        [Event(1660, Message = "{0}/[{1}] CustomField Id is missing (Entity '{2}')", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFieldIdMandatory(int customerId, string operation, string entity)
        {
            WriteEvent(1660, customerId, operation, entity);
        }

        /// <summary>
        /// Event IDs need not be consecutive. Only uniqueness within the source and agreement with
        /// the WriteEvent call matter, so a new event can take any free ID.
        /// </summary>
        [Event(1669, Message = "{0}/[{1}] Custom field list item non-unique name '{2}' for customField {3}", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFieldListItemNonUniqueNamesAreDisallowed(int customerId, string operation, string existingName, string customFieldId)
        {
            WriteEvent(1669, customerId, operation, existingName, customFieldId);
        }

        /// <summary>
        /// One event covers both an unknown ID and an ID whose field is not a list type, so the log
        /// text alone does not tell the two cases apart.
        /// </summary>
        [Event(1670, Message = "{0}/[{1}] CustomField with Id '{2}' does not exist or it is not list type custom field", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFieldIdDoesNotExist(int customerId, string operation, string customFieldId)
        {
            WriteEvent(1670, customerId, operation, customFieldId);
        }

        [Event(1671, Message = "{0}/[{1}] CustomField '{2}' cannot be mandatory because of emty '{3}'", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFieldCannotByMandatoryBecauseEmptyEntityValues(int customerId, string operation, string customFieldId, string entity)
        {
            WriteEvent(1671, customerId, operation, customFieldId, entity);
        }

        /// <summary>
        /// reason is free text supplied by the caller and printed in quotes after the field ID.
        /// </summary>
        [Event(1672, Message = "{0}/[{1}] CustomField '{2}' cannot be deleted because of '{3}'", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotRemoveCustomFieldWithAssigned(int customerId, string operation, string customFieldId, string reason)
        {
            WriteEvent(1672, customerId, operation, customFieldId, reason);
        }

        [Event(1673, Message = "{0}/[{1}] CustomField with Id '{2}' does not exist for {3}", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFieldDoesNotExist(int customerId, string operation, string customFieldId, string valueType)
        {
            WriteEvent(1673, customerId, operation, customFieldId, valueType);
        }

        [Event(1674, Message = "{0}/[{1}] Mandatory custom field value is not set (CustomField '{2}') for {3}", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFieldValueIsMandatory(int customerId, string operation, string customFieldId, string valueType)
        {
            WriteEvent(1674, customerId, operation, customFieldId, valueType);
        }

        [Event(1675, Message = "{0}/[{1}] Custom field value '{2}' is not valid (CustomField '{3}', type={4}) for {5}", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void InvalidCustomFieldValue(int customerId, string operation, string value, string customFieldId, string customFieldType, string valueType)
        {
            // Six values are written in declaration order. Example: (3, "Update", "abc", "CF1",
            // "Number", "Item") gives "3/[Update] Custom field value 'abc' is not valid
            // (CustomField 'CF1', type=Number) for Item".
            WriteEvent(1675, customerId, operation, value, customFieldId, customFieldType, valueType);
        }

        /// <summary>
        /// Neither report event carries a customer, operation or ID, so its log entry is the fixed
        /// text alone; both are tagged TagOne rather than TagEight.
        /// </summary>
        [Event(1676, Message = "Cannot generate report for non-existent custom field.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotGenerateReportForNonExistentCustomField()
        {
            // WriteEvent with only the ID writes an event with an empty payload, matching the
            // method having no parameters.
            WriteEvent(1676);
        }

        [Event(1677, Message = "Cannot generate report for non-existent custom field list item.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotGenerateReportForNonExistentCustomFieldListItem()
        {
            WriteEvent(1677);
        }

        [Event(1678, Message = "{0}/[{1}] CustomField list item {2}'{3}' cannot be deleted because of '{4}'", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotRemoveCFListItemWithAssigned(int customerId, string operation, string customFieldId, string cfListItemName, string reason)
        {
            // In the template {2} is followed directly by '{3}', so the field ID and the quoted
            // list item name run together: with "CF7" and "Red" the text reads CF7'Red'.
            WriteEvent(1678, customerId, operation, customFieldId, cfListItemName, reason);
        }

        [Event(1679, Message = "{0}/[{1}] CustomField of boolean type (Id '{2}') is not allowed for itemIdentification", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CustomFieldBooleanNotAllowedForItemIdentification(int customerId, string operation, string customFieldId)
        {
            WriteEvent(1679, customerId, operation, customFieldId);
        }

        /// <summary>
        /// offset and scale arrive as strings, so any number formatting is done by the caller
        /// before the call. This event is tagged TagOne.
        /// </summary>
        [Event(1680, Message = "{0}[{1}] Tray margins error: {2} (location {3}, offset={4}, scale={5})", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void TrayMarginsError(int customerId, string operation, string error, string stockLocation, string offset, string scale)
        {
            WriteEvent(1680, customerId, operation, error, stockLocation, offset, scale);
        }

        /// <summary>
        /// Identified only by storage device and location, with no customer or operation in the
        /// payload; the two strings must stay in this order to fill {0} and {1}.
        /// </summary>
        [Event(1681, Message = "Cannot update location offset/scale for unlocked device (storage device: '{0}', location: '{1}').", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CannotChangeLocationOffsetOnUnlockedDevice(string storageDevice, string stockLocation)
        {
            WriteEvent(1681, storageDevice, stockLocation);
        }

        /// <summary>
        /// Tagged TagOne, as are 1680 and 1683, while 1681 between them is TagEight.
        /// </summary>
        [Event(1682, Message = "{0}[{1}] Location creationType is mandatory for tray storage devices (location {2})", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CreationTypeIsMandatoryForTrayDevices(int customerId, string operation, string location)
        {
            WriteEvent(1682, customerId, operation, location);
        }

        [Event(1683, Message = "{0}[{1}] Cannot enable stock location split by separator (location {2}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void CannotEnableSeparatedLocation(int customerId, string operation, string location)
        {
            WriteEvent(1683, customerId, operation, location);
        }

        /// <summary>
        /// Of the spare part events, 1684 and 1690 are tagged TagOne and 1685 is tagged TagEight.
        /// </summary>
        [Event(1684, Message = "{0}[{1}] SparePart-Positions value is not set (itemId = {2}, sparePartId = {3}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void ItemSparePartPositionsNotSet(int customerId, string operation, string itemId, string sparePartId)
        {
            WriteEvent(1684, customerId, operation, itemId, sparePartId);
        }

        [Event(1685, Message = "{0}/[{1}] SparePart-Positions value is too long (itemId = {2}, sparePartId = {3}, value = '{4}').", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ItemSparePartPositionsTooLong(int customerId, string operation, string itemId, string sparePartId, string positionsValue)
        {
            // positionsValue is logged in full inside quotes, so the value that was rejected
            // appears in the log itself.
            WriteEvent(1685, customerId, operation, itemId, sparePartId, positionsValue);
        }

        /// <summary>
        /// The four smart lock events share one shape: error is inserted at {2}, and only the event
        /// ID and text record whether it concerns the storage device, storage module or location.
        /// 1689 reports an unset value rather than an invalid one.
        /// </summary>
        [Event(1686, Message = "{0}/[{1}] Invalid value {2} in Ahno Smart Lock storage device.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void InvalidValueInAhnoSmartLockStorageDevice(int customerId, string operation, string error)
        {
            WriteEvent(1686, customerId, operation, error);
        }

        [Event(1687, Message = "{0}/[{1}] Invalid value {2} in Ahno Smart Lock stock storage module.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void InvalidValueInAhnoSmartLockStorageModule(int customerId, string operation, string error)
        {
            WriteEvent(1687, customerId, operation, error);
        }

        [Event(1688, Message = "{0}/[{1}] Invalid value {2} in Ahno Smart Lock stock location.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void InvalidValueInAhnoSmartLockLocation(int customerId, string operation, string error)
        {
            WriteEvent(1688, customerId, operation, error);
        }

        [Event(1689, Message = "{0}/[{1}] Value {2} in Ahno Smart Lock storage device is not set.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void MissingValueInAhnoSmartLockStorageDevice(int customerId, string operation, string error)
        {
            WriteEvent(1689, customerId, operation, error);
        }

        [Event(1690, Message = "{0}[{1}] SparePart relation to self is not allowed (itemId = {2}, sparePartId = {3}).", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagOne)]
        public void SparePartRelationToSelf(int customerId, string operation, string itemId, string sparePartId)
        {
            WriteEvent(1690, customerId, operation, itemId, sparePartId);
        }

        [Event(1691, Message = "{0}/[{1}] Invalid pickList item quantity {2} for itemId '{3}'.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void PickListInvalidItemMassUpdateQuantity(int customerId, string operation, int quantity, string itemId)
        {
            // quantity is an int payload field, so a rejected value such as -1 appears as -1 in
            // both the payload and the message.
            WriteEvent(1691, customerId, operation, quantity, itemId);
        }

        /// <summary>
        /// levelId is printed as the step, and the value is quoted so leading or trailing spaces
        /// stay visible in the text.
        /// </summary>
        [Event(1692, Message = "{0}/[{1}] CA text value '{2}' is outside of Min/Max length or AllowedValues limits (step '{3}', PickList '{4}')", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CATextValueNotValid(int customerId, string operation, string value, string levelId, string pickListName)
        {
            WriteEvent(1692, customerId, operation, value, levelId, pickListName);
        }

        /// <summary>
        /// These two events carry no customerId, so {0} is the operation and {1} the entity.
        /// </summary>
        [Event(1693, Message = "[{0}] Name is not defined for entity {1}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void NameNotDefinedForEntity(string operation, string entity)
        {
            WriteEvent(1693, operation, entity);
        }

        [Event(1694, Message = "[{0}] External id is not defined for entity {1}.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void ExternalIdNotDefinedForEntity(string operation, string entity)
        {
            WriteEvent(1694, operation, entity);
        }

        [Event(1695, Message = "[{0}] {3} with Id '{1}' property '{2}' value must be matching.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void PickListRelationMismatch(string operation, string id, string propertyName, string relationTypeName)
        {
            // Placeholders are read out of order. With ("Update", "42", "ItemId", "PickListItem")
            // the text is "[Update] PickListItem with Id '42' property 'ItemId' value must be
            // matching.", while the payload keeps declaration order.
            WriteEvent(1695, operation, id, propertyName, relationTypeName);
        }

        /// <summary>
        /// {3} appears before {2} in the message. ("Create", "BOLT", "PL1", "Items") gives
        /// "[Create] Duplicated entity 'BOLT' in pick list Items relation collection in PickList
        /// 'PL1'."
        /// </summary>
        [Event(1696, Message = "[{0}] Duplicated entity '{1}' in pick list {3} relation collection in PickList '{2}'.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void PickListRelationDuplication(string operation, string item, string pickListName, string relation)
        {
            WriteEvent(1696, operation, item, pickListName, relation);
        }

        /// <summary>
        /// Events 1697 to 1699 share one parameter list, so a caller can switch between them
        /// without reshaping arguments; only the ID and text differ.
        /// </summary>
        [Event(1697, Message = "{0}/[{1}] CA definition not allowed for text type (PickList '{2}', level '{3}', definition '{4}')", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CADefinitionNotAllowedForTextType(int customerId, string operation, string pickListName, string level, string definition)
        {
            WriteEvent(1697, customerId, operation, pickListName, level, definition);
        }

        [Event(1698, Message = "{0}/[{1}] CA definition does not belong to level (PickList '{2}', level '{3}', definition '{4}')", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CADefinitionNotBelongToStep(int customerId, string operation, string pickListName, string level, string definition)
        {
            WriteEvent(1698, customerId, operation, pickListName, level, definition);
        }

        [Event(1699, Message = "{0}/[{1}] CA definition does not exist (PickList '{2}', level '{3}', definition '{4}')", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CADefinitionNotExists(int customerId, string operation, string pickListName, string level, string definition)
        {
            WriteEvent(1699, customerId, operation, pickListName, level, definition);
        }

        /// <summary>
        /// This takes levelId, definitionId and pickListId in that order, with the pick list last
        /// rather than first as in 1697 to 1699.
        /// </summary>
        [Event(1700, Message = "{0}/[{1}] CA definition '{2}' / '{3}' is already assignmet to pickList '{4}'.", Level = EventLevel.Warning, Task = ValidationTask, Tags = TagEight)]
        public void CADefinitionAlreadyAssignedToPickList(int customerId, string operation, string levelId, string definitionId, string pickListId)
        {
            WriteEvent(1700, customerId, operation, levelId, definitionId, pickListId);
        }
        #endregion Lot number and custom field events

        #region Domain object overloads

        /// <summary>
        /// [NonEvent] keeps these overloads out of the event manifest. EventSource treats public
        /// void methods as events, and event parameters must be payload types it supports, so
        /// domain-type parameters would be rejected. Each overload calls ToString on its domain
        /// arguments, so they must be non-null or a NullReferenceException is thrown before
        /// anything is logged.
        /// </summary>
        [NonEvent]
        public void LotNumberMissingInLocationInventory(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, string itemId, InventoryItemAssignment inventoryAssignment)
        {
            // Every argument is now a string, so overload resolution picks the [Event] method of
            // the same name and writes event 1650 rather than calling this overload again.
            LotNumberMissingInLocationInventory(customerId, operation.ToString(), itemId, inventoryAssignment.ToString());
        }

        [NonEvent]
        public void LotNumberMissingInSerialInstance(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, string serialNo, string item)
        {
            // Only the operation needs converting here; serialNo and item are already strings.
            LotNumberMissingInSerialInstance(customerId, operation.ToString(), serialNo, item);
        }

        [NonEvent]
        public void LotNumberMissing(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, ItemLocationAssignment entity, string item)
        {
            // entity.ToString() is what appears as the location assignment in message 1646, so
            // changing ItemLocationAssignment.ToString changes these logs.
            LotNumberMissing(customerId, operation.ToString(), entity.ToString(), item);
        }

        [NonEvent]
        public void LotNumberNotAllowedForSerialItems(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, ItemLocationAssignment entity, string item)
        {
            // Same pattern: the operation and assignment become strings, and the string overload
            // of the same name writes the event.
            LotNumberNotAllowedForSerialItems(customerId, operation.ToString(), entity.ToString(), item);
        }

        [NonEvent]
        public void StorageDevicePropertyMissing(Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, string propertyName, StorageDevice sd)
        {
            // The device text is forwarded last, after the property name, in the same position as
            // in this overload.
            StorageDevicePropertyMissing(operation.ToString(), propertyName, sd.ToString());
        }

        [NonEvent]
        public void IncorrectNumberProperty(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, StorageDevice storageDevice, string propertyName, string propertyValue)
        {
            // The device text comes before propertyName and propertyValue in the forwarded call,
            // matching this overload's parameter order.
            IncorrectNumberProperty(customerId, operation.ToString(), storageDevice.ToString(), propertyName, propertyValue);
        }

        [NonEvent]
        public void RestockFromServiceValueNotValid(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, Item item, string restockFromServiceValue)
        {
            RestockFromServiceValueNotValid(customerId, operation.ToString(), item.ToString(), restockFromServiceValue);
        }

        [NonEvent]
        public void SerialInstanceStatusIsMissing(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, string serialNumber, Item item)
        {
            SerialInstanceStatusIsMissing(customerId, operation.ToString(), serialNumber, item.ToString());
        }

        [NonEvent]
        public void SerialItemRuleIsRestrictedToAny(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, ItemLocationAssignment entity, LocationAssignmentRule currentRule)
        {
            // The current rule is converted with ToString, so its string form is what the log
            // shows.
            SerialItemRuleIsRestrictedToAny(customerId, operation.ToString(), entity.ToString(), currentRule.ToString());
        }

        [NonEvent]
        public void GenericDrawerCOMCannotBeChanged(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, StorageDevice entity)
        {
            GenericDrawerCOMCannotBeChanged(customerId, operation.ToString(), entity.ToString());
        }

        [NonEvent]
        public void GenericDrawerCannotBeCreated(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, StorageDevice entity)
        {
            GenericDrawerCannotBeCreated(customerId, operation.ToString(), entity.ToString());
        }

        [NonEvent]
        public void PickListItemNotFound(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, PickList pickList, string item)
        {
            // Only pickList is converted; item is forwarded as given.
            PickListItemNotFound(customerId, operation.ToString(), pickList.ToString(), item);
        }

        [NonEvent]
        public void CannotCreateOrUpdateItemWithStatusOutgoing(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, Item item)
        {
            CannotCreateOrUpdateItemWithStatusOutgoing(customerId, operation.ToString(), item.ToString());
        }

        [NonEvent]
        public void CostAllocationInstanceAlreadyExistsAtThisLevel(int customerId, CostAllocationInstance instance, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // This overload takes the instance before the operation, but it forwards the operation
            // string before the instance string.
            CostAllocationInstanceAlreadyExistsAtThisLevel(customerId, operation.ToString(), instance.ToString());
        }

        [NonEvent]
        public void IncorrectOpeningAddress(int customerId, StorageDevice storageDevice, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // Instead of the device's ToString text, this passes its Id and OpeningAddress
            // directly and puts the operation string last.
            IncorrectOpeningAddress(customerId, storageDevice.Id, storageDevice.OpeningAddress, operation.ToString());
        }

        [NonEvent]
        public void IncorrectMachineNumberForStorageDevice(int customerId, StorageDevice storageDevice, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation)
        {
            // BoxNumber is nullable, so an unset value is forwarded as 0. A device with BoxNumber
            // 7 logs 7, and one with no BoxNumber logs 0; the device Id is passed rather than its
            // ToString text.
            IncorrectMachineNumberForStorageDevice(
                customerId, operation.ToString(), storageDevice.Id,
                storageDevice.BoxNumber.HasValue ? storageDevice.BoxNumber.Value : 0);
        }

        [NonEvent]
        public void CannotDeleteItemAssignedIn(int customerId, Item item, string assignedIn, IEnumerable<string> transferListItems)
        {
            // The operation is fixed to Delete, so callers pass none. item?.Id turns a null item
            // into a null ID instead of throwing. The transfer list items are joined with ", ", so
            // ["TL1", "TL2"] becomes "TL1, TL2", an empty sequence becomes an empty string, and a
            // null sequence makes string.Join throw ArgumentNullException.
            CannotDeleteItemAssignedIn(customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation.Delete.ToString(), item?.Id, assignedIn, string.Join(", ", transferListItems));
        }

        [NonEvent]
        public void CannotProcessItemWithEmptyCategoryId(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, Item item)
        {
            // The item's ToString text identifies the item whose category ID was empty.
            CannotProcessItemWithEmptyCategoryId(customerId, operation.ToString(), item.ToString());
        }

        #endregion Domain object overloads

        /// <summary>
        /// Outside the region but built the same way: [NonEvent], then ToString on the operation
        /// and item before forwarding to the string overload.
        /// </summary>
        [NonEvent]
        public void AlternativeItemCannotBeEmpty(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, Item item)
        {
            AlternativeItemCannotBeEmpty(customerId, operation.ToString(), item.ToString());
        }

        [NonEvent]
        public void LoanTimeMustBeSpecified(int customerId, Eldatix.TorvaNia.Domain.Model.EventSource.Operation operation, Item item)
        {
            // item must be non-null, since ToString is called on it before anything is written.
            LoanTimeMustBeSpecified(customerId, operation.ToString(), item.ToString());
        }
    }
}
