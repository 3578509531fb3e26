using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Domain.Services.EventSource;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        /// <summary>
        ///     Assembly cannot be created because it contains restricted items
        /// </summary>
        [Event(eventId: 1341, Message = "Assembly '{0}' cannot be created because restricted items {1}", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void RestrictedItemsToCreateAssembly(string assemblyId, string items)
        {
            // The id passed here must equal the 1341 in the attribute above. EventSource builds
            // its manifest from the method signature and matches payload fields by position, so
            // the arguments follow the parameter order: assemblyId first, then items.
            WriteEvent(eventId: 1341, arg1: assemblyId, arg2: items);
        }

        /// <summary>
        ///     Cannot delete
        /// </summary>
        [Event(1342, Message = "[{0}] Cannot delete item '{1}' if it is assigned in assembly (Assemblies={2}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void CannotDeleteWhenItemIsAssemblyItem(string operation, string item, string assemblies)
        {
            // The arguments go out in signature order: {0} is the operation, {1} is the item and
            // {2} is the assemblies text as the caller built it. This method adds no separator or
            // formatting to the list.
            WriteEvent(1342, operation, item, assemblies);
        }

        /// <summary>
        ///     Assembly quantity is invalid
        /// </summary>
        [Event(1343, Message = "[{0}] Invalid quantity in assembly '{1}' for item '{2}' (quantity={3}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void InvalidAssemblyQuantity(string operation, string assemblyId, string itemId, int quantity)
        {
            // No typed WriteEvent overload takes three strings followed by an int, so this call
            // goes through the params object[] overload and boxes the quantity. The quantity is
            // logged as received, so zero or a negative value appears unchanged.
            WriteEvent(1343, operation, assemblyId, itemId, quantity);
        }

        /// <summary>
        ///     Time for device automatic update is missing
        /// </summary>
        [Event(1344, Message = "[{0}/{1}] The time for auto update is missing ({2})", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void MissingTimeForAutoUpdate(int customerId, string operation, string deviceName)
        {
            // The customer id is an int and comes first, as in the parameter list. Swapping it
            // with the operation would shift every payload field against the manifest.
            WriteEvent(1344, customerId, operation, deviceName);
        }

        /// <summary>
        ///     Device set time for automatic update was invalid
        /// </summary>
        [Event(1345, Message = "[{0}/{1}] The time for auto update is invalid ({2}, hours: {3}, minutes: {4})", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void InvalidTimeForAutoUpdate(int customerId, string operation, string deviceName, int hours, int minutes)
        {
            // Hours and minutes are logged exactly as supplied. Out-of-range input such as hours
            // 25 and minutes 70 appears as "hours: 25, minutes: 70".
            WriteEvent(1345, customerId, operation, deviceName, hours, minutes);
        }

        /// <summary>
        ///     Devices in cloud are not allowed to update automatically
        /// </summary>
        [Event(1346, Message = "[{0}/{1}] Auto update cannot be enabled for cloud devices ({2})", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void AutoUpdateCannotBeEnabledForCloudDevices(int customerId, string operation, string deviceName)
        {
            WriteEvent(1346, customerId, operation, deviceName);
        }

        /// <summary>
        ///     Pick list with given Id was not found
        /// </summary>
        [Event(1348, Message = "[{0}] PickList with Id '{1}' was not found.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListIdNotFound(string operation, string pickListId)
        {
            // Two strings map to {0} and {1} in signature order. The id is logged as text even
            // when the caller passes an empty value.
            WriteEvent(1348, operation, pickListId);
        }

        /// <summary>
        ///     Number of pick list steps does not match pick list configuration
        /// </summary>
        [Event(1349, Message = "[{0}] Invalid number of cost allocation levels in PickList '{1}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListCACountMismatch(string operation, string pickListName)
        {
            WriteEvent(1349, operation, pickListName);
        }

        /// <summary>
        ///     Cost allocation step order number is wrong
        /// </summary>
        [Event(1350, Message = "[{0}] Incorrect cost allocation levels at position {1} in PickList '{2}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListIncorrectCALevel(string operation, int position, string pickListName)
        {
            // The int position sits between two strings, and the payload keeps that order. The
            // message uses {1} for the position and {2} for the pick list name.
            WriteEvent(1350, operation, position, pickListName);
        }

        /// <summary>
        ///     Pick list with given id was not found (on device with the specified id)
        /// </summary>
        [Event(1354, Message = "{0}/Pick list '{1}' not found (on device = '{2}').", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListNotFound(int customerId, string pickList, string deviceId)
        {
            // Events keyed by customer id print it before a slash with no brackets, unlike the
            // bracketed operation events. That difference comes only from the Message text in the
            // attribute.
            WriteEvent(1354, customerId, pickList, deviceId);
        }

        /// <summary>
        ///     Non hierarchy definition selected as step from definition list for picking possible stuck
        /// </summary>
        [Event(1355, Message = "{0}/Non hierarchy definition '{1}' is not valid input for getting items available for pick (on device = '{2}').", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void NonHierarchyStepIsNotValid(int customerId, string definitionId, string deviceId)
        {
            WriteEvent(1355, customerId, definitionId, deviceId);
        }

        /// <summary>
        ///     Provided CA steps for getting item available for pick does not match the definition on given pick list
        /// </summary>
        [Event(1356, Message = "{0}/Non matching CA steps when picking from pick list '{2}' (on device '{1}'), expected: {3}, provided: {4}", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void NonMatchingCostAllocationSteps(int customerId, string deviceId, string pickList, string expected, string provided)
        {
            // Placeholders refer to parameter positions, not to their order in the text. {1} is
            // the device id and {2} is the pick list, so the arguments stay in signature order
            // even though the message names the pick list first.
            WriteEvent(1356, customerId, deviceId, pickList, expected, provided);
        }

        /// <summary>
        ///     Item is not found on the given pick list
        /// </summary>
        [Event(1357, Message = "{0}/Item '{3}' cannot be found on pick list '{2}' (on device '{1}')", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void ItemNotFoundOnThePickList(int customerId, string deviceId, string pickList, string itemId)
        {
            // {3} is the item, {2} is the pick list and {1} is the device. Reordering the
            // arguments to follow the message text would break the positional mapping to the
            // manifest.
            WriteEvent(1357, customerId, deviceId, pickList, itemId);
        }

        /// <summary>
        ///     Required quantity to pick is greather than available quantity for item on pick list
        /// </summary>
        [Event(1358, Message = "{0}/Cannot pick more quantity than available for pick list '{2}' (on device '{1}'), item: '{3}', available: '{4}', required: '{5}'", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CannotPickMoreItemsThanAvailableOnThePickList(int customerId, string deviceId, string pickList, string itemId, int requiredQuantity, int availableQuantity)
        {
            // Six fields go through the object[] overload. The two ints are passed in signature
            // order, requiredQuantity before availableQuantity, so any change to the parameter
            // list must keep this call in step.
            WriteEvent(1358, customerId, deviceId, pickList, itemId, requiredQuantity, availableQuantity);
        }

        /// <summary>
        ///     On given pick list, item relations were not set
        /// </summary>
        [Event(1359, Message = "{0}/Pick list '{1}' does not have item relations defined", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListItemRelationsNotSet(int customerId, string pickList)
        {
            // Only the customer and the pick list are recorded. The event carries no device or
            // operation context.
            WriteEvent(1359, customerId, pickList);
        }

        /// <summary>
        ///     Pick lists are disabled in the settings
        /// </summary>
        [Event(1360, Message = "{0}/Pick list are disabled in the settings", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListsDisabledInTheSettings(int customerId)
        {
            // The customer id is the only payload field, and the message uses it as {0}.
            WriteEvent(1360, customerId);
        }

        /// <summary>
        ///     Pick item was not selected on the given pick list
        /// </summary>
        [Event(1361, Message = "{0}/No item is selected for pick in pick list '{2}' (on device '{1}')", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListNoItemsToPick(int customerId, string deviceId, string pickList)
        {
            // {2} is the pick list and {1} is the device, while the arguments stay in signature
            // order.
            WriteEvent(1361, customerId, deviceId, pickList);
        }
        
        /// <summary>
        ///     Invalid item quantity on pick list
        /// </summary>
        [Event(eventId: 1362, Message = "[{0}] Invalid item quantity {3} for item '{2}' in PickList '{1}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListInvalidItemQuantity(string operation, string pickListName, string item, int quantity)
        {
            // {3} is the quantity and {1} is the pick list name. The int is last in the signature,
            // so it is also last in the payload, and a value of 0 is logged as "0".
            WriteEvent(1362, operation, pickListName, item, quantity);
        }

        /// <summary>
        ///     PickList name is mandatory
        /// </summary>
        [Event(eventId: 1363, Message = "[{0}] PickList Name is mandatory (Id '{1}')", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListNameIsMandatory(string operation, string pickListId)
        {
            WriteEvent(1363, operation, pickListId);
        }

        /// <summary>
        ///     Location number is invalid according TX750 offering
        /// </summary>
        [Event(eventId: 1364, Message = "[{0}] Invalid TX750 location '{2}' in storage module with ID '{1}' (motor position)", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void InvalidTX750Locations(string operation, string storageModuleId, int locationNo)
        {
            // The storage module id fills {1} and the int location number fills {2}, matching
            // their positions in the signature.
            WriteEvent(1364, operation, storageModuleId, locationNo);
        }

        /// <summary>
        ///     Item is already selected for transfer list
        /// </summary>
        [Event(1365, Message = "[{0}] item '{1}' is already in the transfer list '{2}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void ItemAlreadyInTheList(string operation, string itemid, string transferListId)
        {
            WriteEvent(1365, operation, itemid, transferListId);
        }

        /// <summary>
        ///     Maximum number of devices reached
        /// </summary>
        [Event(1366, Message = "[{0}] Maximum number of {1} devices reached. Cannot create new {1} device.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void MaxCountOfDevicesLimitReached(string operation, string deviceType)
        {
            // The message uses {1} twice, so one deviceType argument fills both spots. A device
            // type of "X" prints "Maximum number of X devices reached. Cannot create new X
            // device.".
            WriteEvent(1366, operation, deviceType);
        }

        /// <summary>
        ///     Value provided in AutoCrib configuration excel sheet is invalid
        /// </summary>
        [Event(1367, Message = "Invalid value '{0}' in AutoCribVX500 configuration excel (row:{1}, column:{2}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void InvalidAutocribExcel(string cellValue, int row, int column)
        {
            // The cell value is logged as raw text. Row and column are ints passed as the caller
            // counted them, and this method does not shift them.
            WriteEvent(1367, cellValue, row, column);
        }

        /// <summary>
        ///     IP address is not unique on certain storage device
        /// </summary>
        [Event(1368, Message = "IP address '{0}' is not unique on storage device ({1})", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void IPAddressMustBeUniqueWithinDevice(string ipAddress, string storageDevice)
        {
            // Both values are strings and go through WriteEvent(int, string, string). The IP
            // address is logged as text without any parsing.
            WriteEvent(1368, ipAddress, storageDevice);
        }

        /// <summary>
        ///     Invalid storage module address
        /// </summary>
        [Event(eventId: 1369, Message = "[{0}] Invalid storage module address '{1}' for {2} storage device.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void InvalidStorageModuleAddress(string operation, string address, string machineType)
        {
            // The machine type fills {2}, so the same event serves every storage device kind.
            WriteEvent(1369, operation, address, machineType);
        }

        /// <summary>
        ///     Invalid value in stock location
        /// </summary>
        [Event(eventId: 1370, Message = "[{0}] Invalid value {1} in {3} stock location {2}.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void InvalidValueInAutocribLocation(string operation, string error, string location, string machineType)
        {
            // In the message, {3} (machine type) comes before {2} (location), but the arguments
            // keep signature order: error, location, machineType.
            WriteEvent(1370, operation, error, location, machineType);
        }

        /// <summary>
        ///     Invalid address in Lantario storage module
        /// </summary>
        [Event(eventId: 1371, Message = "Invalid storage module address '{1}' for Lantario storage device {0}.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void InvalidStorageModuleAddressForLantarioStorageDevice(string storageDevice, string address)
        {
            // There is no operation prefix here. {0} is the storage device and {1} is the address,
            // with the message naming the address first.
            WriteEvent(1371, storageDevice, address);
        }

        /// <summary>
        ///     For sending support email mandatory field not given
        /// </summary>
        [Event(1372, Message = "{0}/For sending support email provide at least one mandatory field ({1}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void MissingMandatoryFieldForSendingSupportEmail(int customerId, string data)
        {
            // The data argument is whatever text the caller chose to describe the request. The
            // same pattern repeats across the support e-mail events that follow.
            WriteEvent(1372, customerId, data);
        }

        /// <summary>
        ///     For sending support email support security not given
        /// </summary>
        [Event(1373, Message = "{0}/For sending support email security information missing ({1}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void MissingSecurityForSendingSupportEmail(int customerId, string data)
        {
            WriteEvent(1373, customerId, data);
        }

        /// <summary>
        ///     For sending support email device was not given or does not exist
        /// </summary>
        [Event(1374, Message = "{0}/For sending support email device does not exist ({1}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void MissingDeviceForSendingSupportEmail(int customerId, string data)
        {
            WriteEvent(1374, customerId, data);
        }

        /// <summary>
        ///     For sending support email on-premise it is mandatory that device ID is provider
        /// </summary>
        [Event(1375, Message = "{0}/For sending on-premise support email device must be provider ({1}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void DeviceIdMustBeProviderForSendingSupportEmailOnPremise(int customerId, string data)
        {
            WriteEvent(1375, customerId, data);
        }

        /// <summary>
        ///     For sending support email when collecting logs it is mandatory that device type is on-premise
        /// </summary>
        [Event(1376, Message = "{0}/Support email logs cannot be collected for cloud installations ({1}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void CannotCollectLogsForSupportEmailInCloud(int customerId, string data)
        {
            WriteEvent(1376, customerId, data);
        }

        /// <summary>
        ///     For sending support email image is mandatory when storage device type is provider
        /// </summary>
        [Event(1377, Message = "{0}/Support email image information not provided and cannot be sent ({1}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void CannotSendImageInSupportEmailNotProvider(int customerId, string data)
        {
            WriteEvent(1377, customerId, data);
        }

        /// <summary>
        ///     For sending support email support mail was not provider for required brand
        /// </summary>
        [Event(1378, Message = "{0}/Support email is not provided for required brand ({1}, {2}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void SupportEmailIsNotAvailableForRequiredBrand(int customerId, string data, string settings)
        {
            // The settings text is recorded beside the request data, so the event shows which
            // brand lookup came back empty.
            WriteEvent(1378, customerId, data, settings);
        }

        /// <summary>
        ///     For sending support email SMTP server was not provide in settings
        /// </summary>
        [Event(1379, Message = "{0}/Smtp server is not specified for sending support email ({1}, {2}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void SmtpServerIsNotSpecified(int customerId, string data, string settings)
        {
            WriteEvent(1379, customerId, data, settings);
        }

        /// <summary>
        ///     For sending support email failed during send email
        /// </summary>
        [Event(1380, Message = "{0}/Sending support email ({1}) failed with exception: {2}", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void SupportEmailSendingFailed(int customerId, string mail, string exception)
        {
            // The exception arrives already turned into a string, so the caller decides how much
            // of it goes into the event payload.
            WriteEvent(1380, customerId, mail, exception);
        }

        /// <summary>
        ///     For sending support email support email is invalid (does not contains @)
        /// </summary>
        [Event(1381, Message = "{0}/Support email is invalid ({1}, {2}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void SupportEmailIsInvalidForRequiredBrand(int customerId, string data, string settings)
        {
            // This event reuses the data and settings shape of the missing-brand event, differing
            // only in id and message.
            WriteEvent(1381, customerId, data, settings);
        }

        /// <summary>
        /// Non controlled storage module is not allowed for the given storage device type.
        /// </summary>
        [Event(1382, Message = "[{0}] Non controlled storage module '{1}' is not allowed for {2} storage device.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CannotHaveNonControlledModule(string operation, string storageModule, string machineType)
        {
            // The non-controlled module and machine type are logged as given, with {1} and {2} in
            // signature order.
            WriteEvent(1382, operation, storageModule, machineType);
        }

        /// <summary>
        ///     Duplicate item is selected for pickList
        /// </summary>
        [Event(1383, Message = "[{0}] Duplicated item '{1}' in pickList items collection in PickList '{2}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void PickListItemsDuplication(string operation, string item, string pickListName)
        {
            // One event covers one duplicated item. A collection with several duplicates needs one
            // call per item.
            WriteEvent(1383, operation, item, pickListName);
        }

        /// <summary>
        ///     Unknown user is selected for getting pickList
        /// </summary>
        [Event(1384, Message = "[{0}] Cannot find user '{1}' for PickList '{2}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void MissingPickListUser(string operation, string user, string pickListName)
        {
            WriteEvent(1384, operation, user, pickListName);
        }

        /// <summary>
        ///     Unknown userGroup is selected for getting pickList
        /// </summary>
        [Event(1385, Message = "[{0}] Cannot find user group '{1}' for PickList '{2}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void MissingPickListUserGroup(string operation, string userGroup, string pickListName)
        {
            WriteEvent(1385, operation, userGroup, pickListName);
        }

        /// <summary>
        ///     CA step should be set for level and order
        /// </summary>
        [Event(1386, Message = "[{0}] CA step '{2}' does not exist in order {3} for PickList '{1}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CAStepNotExistsWithOrder(string operation, string pickListName, string levelId, int order)
        {
            // {2} is the level id, {3} is the int order and {1} is the pick list name. The int
            // comes last in the signature and therefore last in the payload.
            WriteEvent(1386, operation, pickListName, levelId, order);
        }

        /// <summary>
        ///     CA step value should be valid according to CA definition
        /// </summary>
        [Event(1387, Message = "[{0}] CA value '{3}' does not exist in step {2} for PickList '{1}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CAValueNotExistsForStep(string operation, string pickListName, string levelId, string value)
        {
            // {3} is the rejected value and {2} is the level id. Placeholder order in the text
            // differs from argument order.
            WriteEvent(1387, operation, pickListName, levelId, value);
        }

        /// <summary>
        ///     CA step value has to be specified
        /// </summary>
        [Event(1388, Message = "[{0}] CA value has to be specified in step {2} for PickList '{1}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CAValueNotSpecified(string operation, string pickListName, string levelId)
        {
            // Only the step and pick list are recorded, since no value exists to log.
            WriteEvent(1388, operation, pickListName, levelId);
        }

        /// <summary>
        ///     Provide external id for CA item with status mapping active
        /// </summary>
        [Event(1389, Message = "[{0}] External item id is not defined for pickList {1}.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void ExternalIdNotDefinedForPickList(string operation, string item)
        {
            WriteEvent(1389, operation, item);
        }

        /// <summary>
        ///     External id should be unique for CA item with status mapping active
        /// </summary>
        [Event(1390, Message = "[{0}] External id is not unique for pickList {1}.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void ExternalIdNotUniqueForPickList(string operation, string item)
        {
            WriteEvent(1390, operation, item);
        }

        /// <summary>
        ///     Cannot delete the last CA set, at least one must exist
        /// </summary>
        [Event(1391, Message = "[{0}] Cannot delete CA Set {1}. At least one CA set must exist.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CASetOneMustExist(string operation, string setId)
        {
            // This event is raised when the rule that at least one cost allocation set must remain
            // would be broken. It records the set whose deletion was refused.
            WriteEvent(1391, operation, setId);
        }

        /// <summary>
        ///     CA set property values must be unique
        /// </summary>
        [Event(1392, Message = "[{0}] CA Set {2} is not unique (Set id = {1}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CASetPropertyNotUnique(string operation, string setId, string property)
        {
            // {2} names the property that clashed and {1} is the set id. The message prints the
            // property first.
            WriteEvent(1392, operation, setId, property);
        }

        /// <summary>
        ///     CA set external id is invalid
        /// </summary>
        [Event(1393, Message = "[{0}] Invalid external ID '{2}' in CA Set id = {1}.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CASetInvalidExternalId(string operation, string setId, string externalId)
        {
            // {2} is the rejected external id and {1} is the set id, kept in signature order.
            WriteEvent(1393, operation, setId, externalId);
        }

        /// <summary>
        ///     CA set does not exist
        /// </summary>
        [Event(1394, Message = "[{0}] Specified set '{1}' does not exist.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CASetNotExist(string operation, string setId)
        {
            WriteEvent(1394, operation, setId);
        }

        /// <summary>
        ///     Cannot generate report for non-existent cost allocation set
        /// </summary>
        [Event(1395, Message = "Cannot generate report for non-existent cost allocation set.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void CannotGenerateReportForNonExistentCASet()
        {
            // There is no payload, so the WriteEvent(int) overload is used. The event carries no
            // customer, operation or set id, and the message has no placeholders.
            WriteEvent(1395);
        }

        /// <summary>
        /// Entity cannot be moved from the old to the new linked entity (prev, new)
        /// </summary>
        [Event(1396, Message = "{0}: '{1}' cannot be moved from '{2}' ({3}) to '{2}' ({4}).", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void CannotMoveEntityToEntity(int customerId, string movedEntity, string linkedEntity, string oldEntity, string newEntity)
        {
            // '{2}' appears twice, so the linked entity is printed on both sides of the move, and
            // only {3} (old) and {4} (new) tell them apart. For example, "7: 'Item' cannot be
            // moved from 'Location' (A) to 'Location' (B).".
            WriteEvent(1396, customerId, movedEntity, linkedEntity, oldEntity, newEntity);
        }

        /// <summary>
        ///     Cannot update serialized item instance in import (prev, new)
        /// </summary>
        [Event(1397, Message = "{0}: Cannot update serialized item instance during import '{1}' to '{2}'.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.BusinessLogic)]
        public void CannotUpdateSerializedItemDuringImport(int customerId, string oldEntity, string newEntity)
        {
            // The old value goes before the new value, matching the "from '{1}' to '{2}'" wording.
            WriteEvent(1397, customerId, oldEntity, newEntity);
        }

        /// <summary>
        ///     Cannot change step type in CA level
        /// </summary>
        [Event(1398, Message = "[{0}] Cannot change step type for cost allocation level {1}.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void CannotChangeCAStepType(string operation, string costAllocationLevel)
        {
            // Only the level is recorded, not the old and new step types.
            WriteEvent(1398, operation, costAllocationLevel);
        }

        /// <summary>
        ///     Stock optimalization configuration parameter is invalid or missing
        /// </summary>
        [Event(1399, Message = "[{0}/{1}] Stock optimalization error - invalid {2} '{3}'", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void InvalidStockOptimizationParam(int customerId, string operation, string parameter, string value)
        {
            // The parameter argument names the setting and value is the rejected text. Both are
            // strings, so an empty value prints as ''.
            WriteEvent(1399, customerId, operation, parameter, value);
        }

        /// <summary>
        ///     Stock optimalization configuration does not contain any valid week day
        /// </summary>
        [Event(1400, Message = "[{0}/{1}] Stock optimalization error - missing ordering days", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void MissingDaysInStockOptimization(int customerId, string operation)
        {
            WriteEvent(1400, customerId, operation);
        }

        /// <summary>
        ///     There is already running stock optimalization for current customer
        /// </summary>
        [Event(1401, Message = "[{0}/{1}] Stock optimalization error - there is already running task for current customer", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void RunningTaskFoundInStockOptimization(int customerId, string operation)
        {
            // Separate ids distinguish a task that is running (1401) from an old stored task
            // (1404) and from no task at all (1405).
            WriteEvent(1401, customerId, operation);
        }

        /// <summary>
        ///     Stock optimalization operation cannot be performed because it's disabled for customer
        /// </summary>
        [Event(1402, Message = "[{0}/{1}] Stock optimalization operation cannot be performed because it's disabled for customer.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void StockOptimizationDisabledForCustomer(int customerId, string operation)
        {
            WriteEvent(1402, customerId, operation);
        }

        /// <summary>
        ///     Stock optimalization URL is not valid
        /// </summary>
        [Event(1403, Message = "[{0}/{1}] Stock optimalization URL '{2}' is not valid.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void StockOptimizationUrlIsNotValid(int customerId, string operation, string url)
        {
            // The URL is logged in full as given, inside quotes.
            WriteEvent(1403, customerId, operation, url);
        }

        /// <summary>
        ///     Stock optimalization operation cannot be created because old task exist in storage
        /// </summary>
        [Event(1404, Message = "[{0}/{1}] Stock optimalization cannot be started because old task exists", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void StockOptimizationOldTaskExists(int customerId, string operation)
        {
            WriteEvent(1404, customerId, operation);
        }

        /// <summary>
        ///     There is no running optimization task on current customer
        /// </summary>
        [Event(1405, Message = "[{0}/{1}] No stock optimization task was not found.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void StockOptimizationNotFound(int customerId, string operation)
        {
            WriteEvent(1405, customerId, operation);
        }

        /// <summary>
        ///     Default quantity for ItemLocationAssignment cannot be changed
        /// </summary>
        [Event(1406, Message = "[{0}/{1}] Item location assignment quantity (item = {2}, location = {3}) cannot be changed.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void ItemLocationAssignmentQuantiyCannotBeChanged(int customerId, string operation, string itemId, string locationId)
        {
            // {2} is the item and {3} is the location. The quantity itself is not part of the
            // payload.
            WriteEvent(1406, customerId, operation, itemId, locationId);
        }


        /// <summary>
        ///     Invalid value of opening address
        /// </summary>
        [Event(1407, Message = "[{0}] Opening address is required on storage device ({1})", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void OpeningAddressNotSet(string operation, string storageDevice)
        {
            // The message marks the opening address as required but does not include a value,
            // since none was supplied.
            WriteEvent(1407, operation, storageDevice);
        }

        /// <summary>
        ///     Storage device invalid number of column and rows in trays
        /// </summary>
        [Event(1408, Message = "[{0}] Number of trays is invalid on storage device ({1})", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void StorageDeviceInvalidNumberOfTrays(string operation, string storageDevice)
        {
            WriteEvent(1408, operation, storageDevice);
        }

        /// <summary>
        ///     Storage device invalid dimensions of trays
        /// </summary>
        [Event(1409, Message = "[{0}] Tray dimensions are not valid on storage device ({1})", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void StorageDeviceTrayDimensionsNotValid(string operation, string storageDevice)
        {
            WriteEvent(1409, operation, storageDevice);
        }

        /// <summary>
        ///     Opening address is not unique on certain storage device
        /// </summary>
        [Event(1410, Message = "[{0}] Opening address '{1}' is not unique on storage device ({2})", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void OpeningAddressMustBeUniqueWithinDevice(string operation, string openingAddress, string storageDevice)
        {
            // The duplicated opening address fills {1} and the device fills {2}, following
            // signature order.
            WriteEvent(1410, operation, openingAddress, storageDevice);
        }

        /// <summary>
        ///     Storage device tray dimensions have been changed
        /// </summary>
        [Event(1420, Message = "[{0}] Tray dimensions cannot be changed during update.", Level = EventLevel.Warning, Task = Task.Eldatix, Tags = Keywords.InvalidParams)]
        public void TrayDimensionsCannotBeChanged(string operation, string entity)
        {
            // The entity argument is written to the payload but the message has no {1}. It
            // therefore appears only in the event fields, not in the formatted text.
            WriteEvent(1420, operation, entity);
        }
    }
}
