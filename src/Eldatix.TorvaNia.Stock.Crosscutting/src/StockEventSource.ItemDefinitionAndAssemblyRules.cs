/*
 * Declares warning-level tracing events for broken stock rules: disabled locations, service lists,
 * list quantities, missing item definition fields, storage device cabinets, package quantities and
 * assembly items. Each method is a thin wrapper that passes its parameters, in declared order, to
 * the inherited EventSource.WriteEvent under the same ID its Event attribute carries. The
 * attribute supplies the ID, message template and level, and on most events Task and Tags values.
 * The runtime builds the event manifest from these, so the ID, the parameter list and the
 * WriteEvent arguments must all agree. The methods keep no state, and callers may use them in any
 * order.
 */
using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Domain.Services.EventSource;

namespace Eldatix.TorvaNia.Stock.Crosscutting;

public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
{
    /// <summary>
    /// The number in the attribute and the first WriteEvent argument must be equal. EventSource
    /// pairs the method with its ID, so changing one without the other breaks the event.
    /// Placeholder {0} maps to operation and {1} to stockLocation by position.
    /// </summary>
    [Event(1272, Message = "[{0}] Cannot add assignment to disabled location (location: '{1}').", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void CannotAddAssignmentOnDisabledLocation(string operation, string stockLocation)
    {
        // Arguments follow parameter order because payload fields are named after the method
        // parameters. Swapping them would log the location under the operation field.
        WriteEvent(1272, operation, stockLocation);
    }

    /// <summary>
    /// This message has no bracketed operation prefix. The first parameter sits in the verb slot of
    /// the sentence, so whatever text the caller passes as disabled is read as the action being
    /// refused.
    /// </summary>
    [Event(1273, Message = "Cannot {0} already disabled/enabled location (storage device: '{1}', location: '{2}').", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void CannotDisableAlreadyDisabledLocation(string disabled, string storageDevice, string stockLocation)
    {
        WriteEvent(1273, disabled, storageDevice, stockLocation);
    }

    /// <summary>
    /// The placeholders are out of declaration order: {2} is device and {1} is vendor. The rendered
    /// text names the device first, while the payload keeps the order operation, vendor, device.
    /// </summary>
    [Event(1274, Message = "[{0}] Cannot have more service lists for same device ({2}) and vendor ({1}) combination.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void CannotHaveMoreServiceListForSameDeviceAndVendor(string operation, string vendor, string device)
    {
        WriteEvent(1274, operation, vendor, device);
    }

    /// <summary>
    /// Only the item and list identifiers are sent, with no operation prefix. The text itself
    /// therefore does not say which call detected the duplicate.
    /// </summary>
    [Event(1276, Message = "Cannot add item {0} when it is already present in the list {1}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ItemIsAlreadyInTheList(string item, string list)
    {
        WriteEvent(1276, item, list);
    }

    /// <summary>
    /// Two strings and two ints have no matching typed WriteEvent overload, so this call binds to
    /// the params object[] form and boxes the ints. Example: "Update", "L1", 3, 5 renders "[Update]
    /// Total Quantity 3 for list L1 must be greater or equal than picked 5 quantity."
    /// </summary>
    [Event(1277, Message = "[{0}] Total Quantity {2} for list {1} must be greater or equal than picked {3} quantity.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void TotalQuantityMustBeGreaterOrEqualToPickedQuantity(string operation, string list, int totalQuantity, int pickedQuantity)
    {
        WriteEvent(1277, operation, list, totalQuantity, pickedQuantity);
    }

    /// <summary>
    /// Same shape as event 1277, with the received amount in slot {3}. Total 4 and received 6 would
    /// fill {2} and {3} with 4 and 6.
    /// </summary>
    [Event(1278, Message = "[{0}] Total Quantity {2} for list {1} must be greater or equal than received {3} quantity.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void TotalQuantityMustBeGreaterOrEqualToReceivedQuantity(string operation, string list, int totalQuantity, int receivedQuantity)
    {
        WriteEvent(1278, operation, list, totalQuantity, receivedQuantity);
    }

    /// <summary>
    /// Here the picked quantity is the upper bound in {2} and the restocked amount is the lower one
    /// in {3}. The payload still keeps the order operation, list, picked, restocked.
    /// </summary>
    [Event(1279, Message = "[{0}] Picked quantity {2} for list {1} must be greater or equal than restocked {3} quantity.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void PickedQuantityMustBeGreaterOrEqualToRestockedQuantity(string operation, string list, int pickedQuantity, int restockedQuantity)
    {
        WriteEvent(1279, operation, list, pickedQuantity, restockedQuantity);
    }

    /// <summary>
    /// The last parameter is named received, so listeners reading payload fields by name see
    /// "received", not "receivedQuantity" as in event 1278.
    /// </summary>
    [Event(1280, Message = "[{0}] Picked quantity {2} for list {1} must be greater or equal than received {3} quantity.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void PickedQuantityMustBeGreaterOrEqualToReceivedQuantity(string operation, string list, int pickedQuantity, int received)
    {
        WriteEvent(1280, operation, list, pickedQuantity, received);
    }

    /// <summary>
    /// This attribute sets neither Task nor Tags, unlike its neighbours. Listeners that filter or
    /// group by the stock task will not see this event with the rest.
    /// </summary>
    [Event(1281, Message = "[{0}] Item location assignment ({1}) cannot be moved where there are physical items left in the location.", Level = EventLevel.Warning)]
    public void ItemLocationAssignmentCannotBeMovedWithPhysicalItemsLeftInTheLocation(string operation, string itemLocationAssignment)
    {
        WriteEvent(1281, operation, itemLocationAssignment);
    }

    /// <summary>
    /// Also declared without Task and Tags. The serial number goes into {1} and the item ID into
    /// {2}, in the same order as the WriteEvent arguments.
    /// </summary>
    [Event(1282, Message = "[{0}] Cannot find serialized item instance with number {1} for item {2}.", Level = EventLevel.Warning)]
    public void CannotFindSerializedItemInstance(string operation, string number, string itemId)
    {
        WriteEvent(1282, operation, number, itemId);
    }

    /// <summary>
    /// The warning is meant for an item listed as its own alternative. Only the parent item is
    /// passed, because in that case the alternative is the same item.
    /// </summary>
    [Event(1283, Message = "[{0}] Alternative item is the same as referencing parent item {1}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void AlternativeItemSelfReference(string operation, string item)
    {
        WriteEvent(1283, operation, item);
    }

    [Event(1284, Message = "[{0}] Price per piece must be defined for item {1}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void PricePerPieceMustBeDefined(string operation, string item)
    {
        WriteEvent(1284, operation, item);
    }

    /// <summary>
    /// This event uses the ApplicationError tags value instead of Common, and it carries only the
    /// item ID, with no operation prefix.
    /// </summary>
    [Event(1285, Message = "Item '{0}' does not exist.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void ItemDoesNotExist(string itemId)
    {
        WriteEvent(1285, itemId);
    }

    /// <summary>
    /// Like event 1285, it takes a single item ID. It differs in its Tags value, which is Common
    /// here.
    /// </summary>
    [Event(1286, Message = "Item '{0}' is in active purchase order.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ItemInActivePurchaseOrder(string itemId)
    {
        WriteEvent(1286, itemId);
    }

    /// <summary>
    /// The only payload is the storage device identifier, since the serial number it would name is
    /// the missing value.
    /// </summary>
    [Event(1287, Message = "Serial number is missing on location controlled storage device ({0})", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void SerialNoIsMissingOnLocationControlledStorageDevice(string storageDevice)
    {
        WriteEvent(1287, storageDevice);
    }

    /// <summary>
    /// The serial number comes first and the storage device second, matching {0} and {1} in the
    /// message.
    /// </summary>
    [Event(1288, Message = "Apex device with serial No '{0}' does not exist, storage device ({1})", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ApexDeviceWithSerialNoDoesNotExist(string serialNo, string storageDevice)
    {
        WriteEvent(1288, serialNo, storageDevice);
    }

    /// <summary>
    /// Three string arguments match a typed WriteEvent overload directly. The parameter named id
    /// fills the storage device id slot, not an item.
    /// </summary>
    [Event(1289, Message = "Unsupported combination for the cloud device of storage device id '{0}', type '{1}' and manufacturer '{2}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void UnsupportedCombinationForCloudDevice(string id, string type, string manufacturer)
    {
        WriteEvent(1289, id, type, manufacturer);
    }

    [Event(1290, Message = "[{0}] External item id is not defined for item {1}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ExternalIdNotDefinedForItem(string operation, string item)
    {
        WriteEvent(1290, operation, item);
    }

    /// <summary>
    /// The externalId value fills {2} at the end of the argument list, while item fills {1}. The
    /// message still names the external id before the item.
    /// </summary>
    [Event(1291, Message = "[{0}] External item id '{2}' is not unique for item {1}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ExternalIdIsNotUnique(string operation, string item, string externalId)
    {
        WriteEvent(1291, operation, item, externalId);
    }

    /// <summary>
    /// This event and the ones after it, through 1303, share one pattern: an operation and an item,
    /// each reporting a single missing or invalid field of an item definition.
    /// </summary>
    [Event(1292, Message = "[{0}] Item {1} status is not defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ItemStatusNotDefined(string operation, string item)
    {
        WriteEvent(1292, operation, item);
    }

    [Event(1293, Message = "[{0}] Item {1} type is not defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ItemTypeNotDefined(string operation, string item)
    {
        WriteEvent(1293, operation, item);
    }

    [Event(1294, Message = "[{0}] Item {1} vendor is not defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void VendorIsNotDefined(string operation, string item)
    {
        WriteEvent(1294, operation, item);
    }

    [Event(1295, Message = "[{0}] Item {1} purchase package quantity is not defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void PurchasePackageQuantityIsNotDefined(string operation, string item)
    {
        WriteEvent(1295, operation, item);
    }

    [Event(1296, Message = "[{0}] Item {1} order code is not defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ItemOrderCodeIsNotDefined(string operation, string item)
    {
        WriteEvent(1296, operation, item);
    }

    /// <summary>
    /// Events 1297 to 1299 apply to items flagged for service or calibration. The rule itself is
    /// evaluated by the caller; only the operation and item reach the log.
    /// </summary>
    [Event(1297, Message = "[{0}] Item with service/calibration {1} service vendor is not defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ServiceVendorIsNotDefinedForServiceableItem(string operation, string item)
    {
        WriteEvent(1297, operation, item);
    }

    [Event(1298, Message = "[{0}] Item with service/calibration {1} service order code is not defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ServiceOrderCodeIsNotDefinedForServiceableItem(string operation, string item)
    {
        WriteEvent(1298, operation, item);
    }

    [Event(1299, Message = "[{0}] Item with service/calibration {1} service price is not defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ServicePriceIsNotDefinedForServiceableItem(string operation, string item)
    {
        WriteEvent(1299, operation, item);
    }

    /// <summary>
    /// No cost figures are passed, only operation and item. The expected hundred-percent ratio is
    /// part of the fixed text, not a payload value.
    /// </summary>
    [Event(1300, Message = "[{0}] Consumable item {1} usage cost must be set to hunderd percent of the standard price.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ConsumableUsageCostMustBeSetToHunderdPercentOfStandardPrice(string operation, string item)
    {
        WriteEvent(1300, operation, item);
    }

    [Event(1301, Message = "[{0}] Durable item {1} usage cost must be defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void UsageCostMustBeDefinedForDurableItem(string operation, string item)
    {
        WriteEvent(1301, operation, item);
    }

    [Event(1302, Message = "[{0}] Durable item {1} cost must be defined.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void CostMustBeDefinedForDurableItem(string operation, string item)
    {
        WriteEvent(1302, operation, item);
    }

    /// <summary>
    /// Only the item is logged. Neither the chosen allocation mode nor the missing time value is
    /// part of the payload.
    /// </summary>
    [Event(1303, Message = "[{0}] Durable item {1} time specification must be defined when time per cost allocation is selected.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void TimeSpecificationMustBeDefinedForDurableItemAndTimePerCostAllocation(string operation, string item)
    {
        WriteEvent(1303, operation, item);
    }

    /// <summary>
    /// The stock identifier fills {2} and the vendor fills {1}. Both are passed so the failing
    /// service list can be found without a device value.
    /// </summary>
    [Event(1304, Message = "[{0}] Device must be specified for service list (vendor: {1}, stock: {2}).", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void DeviceNotSetForServiceList(string operation, string vendor, string stock)
    {
        WriteEvent(1304, operation, vendor, stock);
    }

    /// <summary>
    /// The unresolved category ID is passed as a string in {2}, after the item it was read from.
    /// </summary>
    [Event(1305, Message = "[{0}] Cannot process Item {1} with non-existent category id = {2}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void CannotProcessItemWithNonExistentCategoryId(string operation, string item, string categoryId)
    {
        WriteEvent(1305, operation, item, categoryId);
    }

    /// <summary>
    /// There is no operation parameter. The message fixes the context to a cloud versus on-premise
    /// type change of the given device.
    /// </summary>
    [Event(1306, Message = "Change of device {0} type (cloud / on-premise) is not allowed.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void DeviceTypeCannotBeChanged(string device)
    {
        WriteEvent(1306, device);
    }

    [Event(1307, Message = "[{0}] Alternative item '{1}' does not exist for item '{2}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void AlternativeItemNotFound(string operation, string alternativeItemId, string item)
    {
        WriteEvent(1307, operation, alternativeItemId, item);
    }

    /// <summary>
    /// Events 1308 to 1312 describe master and extension cabinet rules for one storage device, each
    /// keyed by the device ID in {1}.
    /// </summary>
    [Event(1308, Message = "[{0}] Only one master cabinet is allowed for device ({1})", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void MoreMastersNotAllowedForStorageDevice(string operation, string deviceId)
    {
        WriteEvent(1308, operation, deviceId);
    }

    [Event(1309, Message = "[{0}] Extension cabinet cannot be created when no master cabinet is present for device ({1})", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void MasterCabinetIsMissing(string operation, string deviceId)
    {
        WriteEvent(1309, operation, deviceId);
    }

    /// <summary>
    /// A string, a string and an int have no typed overload, so this goes through object[].
    /// Example: "Create", "SD1", 2 renders "... (storageDeviceId: SD1, extension Id: 2)".
    /// </summary>
    [Event(1310, Message = "[{0}] Multiple storage devices with the same extension cabinet ID (storageDeviceId: {1}, extension Id: {2})", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void MultipleStorageDevicesWithSameExtensionID(string operation, string id, int extensionId)
    {
        WriteEvent(1310, operation, id, extensionId);
    }

    /// <summary>
    /// Same payload shape as event 1310. The extension number stays an int in the payload rather
    /// than being formatted by the caller.
    /// </summary>
    [Event(1311, Message = "[{0}] Incorrect extension cabinet ID for storage device (storageDeviceId: {1}, extension Id: {2})", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void IncorrectExtensionIdForStorageDevice(string operation, string id, int extensionId)
    {
        WriteEvent(1311, operation, id, extensionId);
    }

    [Event(1312, Message = "[{0}] Cannot delete master cabinet when extension cabinet exists (storageDeviceId: {1})", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void CannotDeleteMasterStorageDeviceWhenExtensionExists(string operation, string id)
    {
        WriteEvent(1312, operation, id);
    }

    /// <summary>
    /// Only the item is passed. The rejected quantity value itself does not appear in the event.
    /// </summary>
    [Event(1313, Message = "[{0}] Purchase package quantity must be higher that 0 for item {1}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void PurchasePackageQuantityMustBeHigherThanZero(string operation, string item)
    {
        WriteEvent(1313, operation, item);
    }

    /// <summary>
    /// The package quantity is a string here, unlike the int quantities in events 1277 to 1280, so
    /// the caller formats the number before the call.
    /// </summary>
    [Event(1314, Message = "Location {0} quantity must be multiple of package quantity {1} for item {2}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void LocationQuantityMustBeMultipleOfPackageQuantity(string location, string packageQuantity, string item)
    {
        WriteEvent(1314, location, packageQuantity, item);
    }

    /// <summary>
    /// Same arguments as event 1314. The text refers to the location's maximum quantity rather than
    /// its current one.
    /// </summary>
    [Event(1315, Message = "Location {0} max quantity must be multiple of package quantity {1} for item {2}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void LocationMaxQuantityMustBeMultipleOfPackageQuantity(string location, string packageQuantity, string item)
    {
        WriteEvent(1315, location, packageQuantity, item);
    }

    /// <summary>
    /// The parameter deviceAssignment fills the "Device {0}" slot, so the logged identifier is the
    /// assignment, not the device itself.
    /// </summary>
    [Event(1316, Message = "Device {0} quantity must be multiple of package quantity {1} for item {2}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void DeviceQuantityMustBeMultipleOfPackageQuantity(string deviceAssignment, string packageQuantity, string item)
    {
        WriteEvent(1316, deviceAssignment, packageQuantity, item);
    }

    /// <summary>
    /// The text names {2}, the conflicting value, before {1}, the existing one. The payload keeps
    /// the order operation, existing, conflicting. No Tags value is set.
    /// </summary>
    [Event(1317, Message = "[{0}] Failed because {2} has conflicting (non-unique) address with {1}.", Level = EventLevel.Warning, Task = Tasks.Stock)]
    public void NonUniqueAddressesAreDisallowed(string operation, string existing, string conflicting)
    {
        WriteEvent(1317, operation, existing, conflicting);
    }

    /// <summary>
    /// No parameters, so WriteEvent is called with only the ID and the message is fixed text.
    /// </summary>
    [Event(1318, Message = "Cannot generate report for non-existent cost allocation definition.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void CannotGenerateReportForNonExistentCostAllocationDefinition()
    {
        WriteEvent(1318);
    }

    /// <summary>
    /// The storage device fills {2}, and the message describes it as the type that cannot hold the
    /// serialized item in {1}.
    /// </summary>
    [Event(1319, Message = "[{0}] Cannot assign serialized item {1} to this type of storage device {2}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void CannotAssignSerializedItemOnLocation(string operation, string item, string storageDevice)
    {
        WriteEvent(1319, operation, item, storageDevice);
    }

    [Event(1320, Message = "[{0}] Detected Apex device type ({2}) does not match selected storage device manufacturer ({1}).", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void ApexDeviceTypeMismatch(string operation, string manufacturer, string apexDeviceType)
    {
        WriteEvent(1320, operation, manufacturer, apexDeviceType);
    }

    /// <summary>
    /// Four strings exceed the typed overloads, so the object[] form is used. Example: "Pick",
    /// "A-01", "order", "Disabled" renders "[Pick] Stock location (A-01) cannot be used for (order)
    /// because of status (Disabled)."
    /// </summary>
    [Event(1321, Message = "[{0}] Stock location ({1}) cannot be used for ({2}) because of status ({3}).", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void CannotUseStockLocationForOperationBecauseOfStatus(string operation, string stockLocation, string entity, string status)
    {
        WriteEvent(1321, operation, stockLocation, entity, status);
    }

    /// <summary>
    /// The first argument is an int customer ID rather than an operation string. Example: 7, "P1",
    /// "T9" renders "7/Pick (P1) has been already registered  within transaction T9".
    /// </summary>
    [Event(1322, Message = "{0}/Pick ({1}) has been already registered  within transaction {2}", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void PickHasBeenAlreadyRegistered(int customerId, string pick, string transactionId)
    {
        WriteEvent(1322, customerId, pick, transactionId);
    }

    [Event(1323, Message = "[{0}] Storage module with ID '{1}' does not exist.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void StorageModuleDoesNotExist(string operation, string storageModuleId)
    {
        WriteEvent(1323, operation, storageModuleId);
    }

    /// <summary>
    /// The location ID fills {1} and the module ID fills {2}. The message ties the refusal to the
    /// module's connection state.
    /// </summary>
    [Event(1324, Message = "[{0}] Stock location with ID '{1}' cannot be through because storage module '{2}' is not connected module.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void CannotHaveThroughLocation(string operation, string locationId, string moduleId)
    {
        WriteEvent(1324, operation, locationId, moduleId);
    }

    /// <summary>
    /// From here through event 1338, every event uses the ApplicationError tags value. Most of them
    /// report a field that assemblies may not set.
    /// </summary>
    [Event(1325, Message = "[{0}] Service vendor '{1}' for assembly item '{2}' has to be internal vendor.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void ServiceVendorIsNotInternal(string operation, string vendorId, string itemId)
    {
        WriteEvent(1325, operation, vendorId, itemId);
    }

    /// <summary>
    /// Like most assembly checks here, only the operation and the assembly item are passed. The
    /// offending value is not logged.
    /// </summary>
    [Event(1326, Message = "[{0}] Cannot have consumable assembly '{1}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void CannotHaveConsumableAssemblyItem(string operation, string item)
    {
        WriteEvent(1326, operation, item);
    }

    [Event(1327, Message = "[{0}] Vendor is not allowed for assembly '{1}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void VendorIsNotAllowedForAssembly(string operation, string item)
    {
        WriteEvent(1327, operation, item);
    }

    [Event(1328, Message = "[{0}] Purchase package quantity is not allowed for assembly '{1}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void PurchasePackageQuantityNotAllowedForAssembly(string operation, string item)
    {
        WriteEvent(1328, operation, item);
    }

    [Event(1329, Message = "[{0}] Vendor order code is not allowed for assembly '{1}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void VendorOrderCodeNotAllowedForAssembly(string operation, string item)
    {
        WriteEvent(1329, operation, item);
    }

    [Event(1330, Message = "[{0}] Vendor price per piece is not allowed for assembly '{1}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void VendorPricePerPieceNotAllowedForAssembly(string operation, string item)
    {
        WriteEvent(1330, operation, item);
    }

    [Event(1331, Message = "[{0}] Vendor lead time is not allowed for assembly '{1}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void VendorLeadTimeNotAllowedForAssembly(string operation, string item)
    {
        WriteEvent(1331, operation, item);
    }

    [Event(1332, Message = "[{0}] Manufacturer is not allowed for assembly '{1}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void ManufacturerNotAllowedForAssembly(string operation, string item)
    {
        WriteEvent(1332, operation, item);
    }

    /// <summary>
    /// The payload does not say whether the flag was being set or cleared, only which item was
    /// affected.
    /// </summary>
    [Event(1333, Message = "[{0}] Cannot update assembly flag for item '{1}'.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void CannotUpdateIsAssemblyFlag(string operation, string item)
    {
        WriteEvent(1333, operation, item);
    }

    /// <summary>
    /// Only the operation is passed. The message reports the refusal without naming any item.
    /// </summary>
    [Event(1334, Message = "[{0}] Assemblies cannot be created.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void CannotCreateAssemblies(string operation)
    {
        WriteEvent(1334, operation);
    }

    /// <summary>
    /// Both identifiers of the repeated pair are logged, so the duplicate can be found from the
    /// event alone.
    /// </summary>
    [Event(1335, Message = "[{0}] Non unique assembly-assemblyItem combination ({1} - {2}).", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void HasNonUniqueAssemblyCombination(string operation, string assemblyId, string assemblyItemId)
    {
        WriteEvent(1335, operation, assemblyId, assemblyItemId);
    }

    /// <summary>
    /// The position is a string filling {1} before the assembly in {2}. This is the reverse of
    /// event 1335, where the assembly comes first.
    /// </summary>
    [Event(1336, Message = "[{0}] Non unique assemblyItem position {1} in assembly {2}.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void HasNonUniqueAssemblyItemPosition(string operation, string position, string assemblyId)
    {
        WriteEvent(1336, operation, position, assemblyId);
    }

    /// <summary>
    /// The parameter is named assemblyId, but it fills the item slot in the message. It is the
    /// identifier that failed the assembly check.
    /// </summary>
    [Event(1337, Message = "[{0}] Item '{1}' is not assembly.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void ItemIsNotAssembly(string operation, string assemblyId)
    {
        WriteEvent(1337, operation, assemblyId);
    }

    /// <summary>
    /// The bool isAssembly renders as True or False in {3}. The mixed payload goes through
    /// object[]. Example: "Add", "A1", "Consumable", true renders "(Type=Consumable,
    /// IsAssembly=True)".
    /// </summary>
    [Event(1338, Message = "[{0}] Assembly item '{1}' has invalid type (Type={2}, IsAssembly={3}).", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.ApplicationError)]
    public void InvalidAssemblyItemType(string operation, string assemblyId, string itemType, bool isAssembly)
    {
        WriteEvent(1338, operation, assemblyId, itemType, isAssembly);
    }

    /// <summary>
    /// The last two events switch back to the Common tags value and drop the operation prefix,
    /// passing the assembly ID first.
    /// </summary>
    [Event(1339, Message = "Assembly '{0}' cannot be created because it has not assembly items.", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void AssemblyCannotBeCreatedNoRelations(string assemblyId)
    {
        WriteEvent(1339, assemblyId);
    }

    /// <summary>
    /// The payload has one field for items, so when several items lack quantity the caller must
    /// join them into this single string.
    /// </summary>
    [Event(1340, Message = "Assembly '{0}' cannot be created because missing quantities of items {1}", Level = EventLevel.Warning, Task = Tasks.Stock, Tags = Keywords.Common)]
    public void MissingRelatedItemsQuantitiesToCreateAssembly(string assemblyId, string items)
    {
        WriteEvent(1340, assemblyId, items);
    }
}
