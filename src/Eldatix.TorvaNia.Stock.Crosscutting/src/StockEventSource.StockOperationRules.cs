/*
 * Declares one group of warning events on the partial StockEventSource class, an EventSource that
 * stock code calls to report rejected or invalid stock operations. Each method carries an Event
 * attribute and passes the same numeric ID to WriteEvent, with its parameters in declared order,
 * so the ID and payload positions match the generated manifest. The Message templates use {n} as
 * the index of the method parameter, and some place them out of order. All events here use
 * Tasks.StockOperations and EventLevel.Warning except 1472 and 1473. The methods share no state
 * and need no call order.
 */
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        #region Stock operations

        /// <summary>
        /// Reports a storage device with no port number. The first argument is the operation label
        /// shown in brackets, and the second is the device text shown in parentheses.
        /// </summary>
        [Event(1421, Message = "[{0}] Port number is mandatory value on storage device ({1}).", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void PortNumberIsMissing(string operation, string storageDevice)
        {
            // The ID passed here must stay equal to the attribute's 1421, because EventSource ties
            // the payload to the manifest entry by that number; a mismatch is reported as a bad
            // event source.
            WriteEvent(1421, operation, storageDevice);
        }

        /// <summary>
        /// Events 1422 to 1426 form one set for value added service data on an item: a missing
        /// Code, a missing TypeCode, and an overlong Code, TypeCode or Content. They differ only in
        /// ID and message.
        /// </summary>
        [Event(1422, Message = "[{0}] Item with value added services {1} Code is not defined.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void VASCodeIsNotDefined(string operation, string item)
        {
            WriteEvent(1422, operation, item);
        }

        [Event(1423, Message = "[{0}] Item with value added services {1} TypeCode is not defined.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void VASTypeCodeIsNotDefined(string operation, string item)
        {
            WriteEvent(1423, operation, item);
        }

        /// <summary>
        /// The length limit itself is not in the payload; only the operation and item text are
        /// written, so a reader of the log cannot see the allowed length from this event.
        /// </summary>
        [Event(1424, Message = "[{0}] Item with value added services {1} Code length exceeded.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void VASCodeLengthExceeded(string operation, string item)
        {
            WriteEvent(1424, operation, item);
        }

        [Event(1425, Message = "[{0}] Item with value added services {1} TypeCode length exceeded.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void VASTypeCodeLengthExceeded(string operation, string item)
        {
            WriteEvent(1425, operation, item);
        }

        [Event(1426, Message = "[{0}] Item with value added services {1} Content length exceeded.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void VASContentLengthExceeded(string operation, string item)
        {
            WriteEvent(1426, operation, item);
        }

        /// <summary>
        /// Both the set and the pick list are passed as text. Placeholder {1} is wrapped in quotes
        /// and {2} is not, so a logged line reads like "[op] Cost allocation set 'S' is not unique
        /// in pickList P."
        /// </summary>
        [Event(1427, Message = "[{0}] Cost allocation set '{1}' is not unique in pickList {2}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void CASetNotUniqueInPickList(string operation, string setId, string pickListId)
        {
            WriteEvent(1427, operation, setId, pickListId);
        }

        /// <summary>
        /// Here the customer ID comes before the operation, so "[{0}/{1}]" renders as
        /// "[customer/operation]". For example, arguments (7, "Import", "E") produce "[7/Import]
        /// Cannot have more than 10k stock locations within 'E'."
        /// </summary>
        [Event(1428, Message = "[{0}/{1}] Cannot have more than 10k stock locations within '{2}'.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void MaximumNumberOfStockLocations(int customerId, string operation, string entity)
        {
            // An int first argument followed by two strings has no typed WriteEvent overload, so
            // these values go through the params object[] overload, which boxes the int.
            WriteEvent(1428, customerId, operation, entity);
        }

        /// <summary>
        /// The template uses {2} before {1}, so the quantity appears first even though it is the
        /// third parameter. Arguments ("Save", "42", "-3") give "[Save] Min Quantity (-3) cannot be
        /// negative number (id=42)."
        /// </summary>
        [Event(1429, Message = "[{0}] Min Quantity ({2}) cannot be negative number (id={1}).", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void MinQuantityCannotBeNegativeNumber(string operation, string item, string minQuantity)
        {
            // minQuantity is a string, so the caller decides how the number is formatted before it
            // reaches the log.
            WriteEvent(1429, operation, item, minQuantity);
        }

        /// <summary>
        /// Uses the same argument order and the same {2}-before-{1} template as event 1429, but for
        /// the maximum quantity.
        /// </summary>
        [Event(1430, Message = "[{0}] Max Quantity ({2}) cannot be negative number (id={1}).", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void MaxQuantityCannotBeNegativeNumber(string operation, string item, string maxQuantity)
        {
            WriteEvent(1430, operation, item, maxQuantity);
        }

        /// <summary>
        /// Follows the 1429 layout again, with the order point value in {2} and the item id in {1}.
        /// It is tagged InvalidArgument, while the price and critical-level events below are tagged
        /// InvalidData.
        /// </summary>
        [Event(1431, Message = "[{0}] Order Point ({2}) cannot be negative number (id={1}).", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void OrderPointCannotBeNegativeNumber(string operation, string item, string orderPoint)
        {
            WriteEvent(1431, operation, item, orderPoint);
        }

        /// <summary>
        /// Unlike 1429 to 1431, the offending price is not passed, so only the operation and item
        /// identify the failure.
        /// </summary>
        [Event(1432, Message = "[{0}] Price per piece cannot be negative number for item {1}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void PricePerPieceCannotBeNegativeNumber(string operation, string item)
        {
            WriteEvent(1432, operation, item);
        }

        [Event(1433, Message = "[{0}] Critical level cannot be negative number for item {1}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void CriticalLevelCannotBeNegativeNumber(string operation, string item)
        {
            WriteEvent(1433, operation, item);
        }

        /// <summary>
        /// The parameter named type fills {2}, which the message presents as the stock location,
        /// while the location parameter fills the quoted value {1}. Callers must keep to that
        /// positional meaning.
        /// </summary>
        [Event(1434, Message = "[{0}] Invalid value '{1}' in Kardex stock location {2}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void InvalidValueInKardexLocation(string operation, string location, string type)
        {
            WriteEvent(1434, operation, location, type);
        }

        /// <summary>
        /// Both numbers are ints, so WriteEvent(int, string, int, int) takes them without boxing.
        /// Arguments ("Pick", 120, 100) render as "[Pick] Quantity max value limit 100 is exceeded
        /// with value 120."
        /// </summary>
        [Event(1435, Message = "[{0}] Quantity max value limit {2} is exceeded with value {1}.", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void QuantityMustBeLessOrEqualToMaxValue(string operation, int quantity, int maxQuantity)
        {
            // The limit is supplied by the caller, and this method does no comparison of its own.
            // It only records the two values it is given.
            WriteEvent(1435, operation, quantity, maxQuantity);
        }

        /// <summary>
        /// Same shape as 1435, but for package quantity. Like 1435 it has no Tags, while most
        /// events in this region set one.
        /// </summary>
        [Event(1436, Message = "[{0}] Package quantity value limit {2} is exceeded with value {1}.", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void PackageQuantityMustBeLessOrEqualToMaxValue(string operation, int quantity, int maxQuantity)
        {
            WriteEvent(1436, operation, quantity, maxQuantity);
        }

        /// <summary>
        /// The type parameter is shown quoted at the end as the location's type, and location fills
        /// {1}.
        /// </summary>
        [Event(1437, Message = "[{0}] Stock location {1} cannot have various creation types in one module layer (location's type: '{2}').", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void CannotHaveDiffrentTypeInOneModuleLayer(string operation, string location, string type)
        {
            WriteEvent(1437, operation, location, type);
        }

        /// <summary>
        /// Only the storage module text is logged, with no old or new dimension values.
        /// </summary>
        [Event(1438, Message = "[{0}] Storage module '{1}' dimension cannot be changed.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void CannotChangeStorageModuleDimension(string operation, string storageModule)
        {
            WriteEvent(1438, operation, storageModule);
        }

        [Event(1439, Message = "[{0}] Missing capability to place location {1} in shelves.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void MissingCapabilityToUseLocationsWithShelves(string operation, string location)
        {
            WriteEvent(1439, operation, location);
        }

        /// <summary>
        /// Events 1440 to 1442 all concern MinQuantityForService on an item with service or
        /// calibration: a value not above zero, a value set on a consumable item, and a value set
        /// on an assembly.
        /// </summary>
        [Event(1440, Message = "[{0}] Item with service/calibration {1} MinQuantityForService must be greater than 0.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void MinQuantityForServiceOutOfRange(string operation, string item)
        {
            WriteEvent(1440, operation, item);
        }

        [Event(1441, Message = "[{0}] Item with service/calibration {1} MinQuantityForService cannot be specified for consumable items.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void MinQuantityForServiceNot4Consumable(string operation, string item)
        {
            WriteEvent(1441, operation, item);
        }

        [Event(1442, Message = "[{0}] Item with service/calibration {1} MinQuantityForService cannot be specified for assembly.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void MinQuantityForServiceNot4Assembly(string operation, string item)
        {
            WriteEvent(1442, operation, item);
        }

        /// <summary>
        /// The Operation argument is written as the enum itself, so the payload holds its numeric
        /// value as declared in the manifest.
        /// </summary>
        [Event(1443, Message = "[{0}] Invalid quantity '{1}' getting item locations for restock", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void InvalidQuantityOnItemLocationsForRestock(Operation operation, int quantity)
        {
            WriteEvent(1443, operation, quantity);
        }

        /// <summary>
        /// Placeholders again run {2} before {1}: the rule appears quoted after the item name,
        /// which is the second parameter. The attribute sets no Tags.
        /// </summary>
        [Event(1444, Message = "[{0}] location assignment rule '{2}' is not valid for consumable item '{1}'", Level = EventLevel.Warning,Task = Tasks.StockOperations)]
        public void InvalidAssignmentRuleForConsumableItems(string operation, string itemName, string assignmentRule)
        {
            WriteEvent(1444, operation, itemName, assignmentRule);
        }

        /// <summary>
        /// The parameter named scrap fills "Cancel {0}", so whatever text the caller passes there
        /// is shown as the kind of cancel being refused. The message has no bracketed operation
        /// prefix.
        /// </summary>
        [Event(1445, Message = "Cancel {0} cannot be performed for list {1} because of wrong type.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void InvalidListTypeToPerformCancel(string scrap, string itemActionList)
        {
            WriteEvent(1445, scrap, itemActionList);
        }

        /// <summary>
        /// Both values are ints and go through WriteEvent(int, int, int). The first fills the
        /// received and not-received quantity, and the second the count available in the device.
        /// </summary>
        [Event(1446, Message = "NotReceived and received quantity {0} cannot be greater than number of items available in the device {1}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void NotReceivedAndReceivedQuantityIsGreaterThanNumberOfAvailableItems(int canceledQuantity, int availableQuantity)
        {
            WriteEvent(1446,canceledQuantity,availableQuantity);
        }

        /// <summary>
        /// Either the item or the vendor may be the reason; the event carries both without saying
        /// which rule applied.
        /// </summary>
        [Event(1447, Message = "Overstocking is not allowed for item '{0}' or vendor '{1}'.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void OverstockingNotAllowedForItemOrVendor(string item, string vendorId)
        {
            WriteEvent(1447, item, vendorId);
        }

        [Event(1448, Message = "Order '{0}' of type '{1}' is not valid for overstocking.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void InvalidOrderTypeForOverstocking(string orderId, string orderType)
        {
            WriteEvent(1448, orderId, orderType);
        }

        /// <summary>
        /// The cancel parameter appears in parentheses at the end, after the item id.
        /// </summary>
        [Event(1449, Message = "[{0}] Cannot find item (id={1}) for cancel ({2}).", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void CannotFindItemForCancel(string operation, string itemId, string cancel)
        {
            WriteEvent(1449, operation, itemId, cancel);
        }

        /// <summary>
        /// The operation and device are logged without Tags, so this event is marked only by its
        /// level and task.
        /// </summary>
        [Event(1450, Message = "[{0}] Cannot have order direct to satellite flag for non-satellite device assignment ({1}).", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void CannotOrderToSatelliteForNonSatelliteDevices(string operation, string device)
        {
            WriteEvent(1450, operation, device);
        }

        [Event(1451, Message = "[{0}] Item assignment in the relation {1} does not exist.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void ItemLocationAssignmentDoesNotExist(string operation, string itemLocationQuantity)
        {
            WriteEvent(1451, operation, itemLocationQuantity);
        }

        /// <summary>
        /// The customer ID leads with a colon instead of brackets, so (7, "Move") renders "7:
        /// Locations cannot be listed for 'Move' operation."
        /// </summary>
        [Event(1452, Message = "{0}: Locations cannot be listed for '{1}' operation.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void LocationsCannotBeListedForOperation(int customerId, string operation)
        {
            WriteEvent(1452, customerId, operation);
        }

        [Event(1453, Message = "{0}: Return {1} is not associated with any pick.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void ReturnNotAssocciatedWithPick(int customerId, string @return)
        {
            WriteEvent(1453, customerId, @return);
        }

        /// <summary>
        /// This message uses the "[customer/operation]" prefix, as event 1428 does, followed by the
        /// device name in parentheses.
        /// </summary>
        [Event(1454, Message = "[{0}/{1}] Language should be specified for on premise device ({2})", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void MissingLanguageOnPremise(int customerId, string operation, string deviceName)
        {
            WriteEvent(1454, customerId, operation, deviceName);
        }

        [Event(1455, Message = "[{0}] PickList device specified ('{1}') does not exist.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void PickListSpecifiedDeviceNotExist(string operation, string deviceId)
        {
            WriteEvent(1455, operation, deviceId);
        }

        /// <summary>
        /// Six values are written, so only the params object[] overload of WriteEvent applies.
        /// Arguments ("Save", "pc", "box", 1, 12, "I") render "[Save] Incorrect UOM ratio (pc/box:
        /// 1/12) for item I."
        /// </summary>
        [Event(1456, Message = "[{0}] Incorrect UOM ratio ({1}/{2}: {3}/{4}) for item {5}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void IncorrectUOMRatio(string operation, string dispenseUnit, string purchaseUnit, int dispenseRatio, int purchaseRatio, string item)
        {
            WriteEvent(1456, operation, dispenseUnit, purchaseUnit, dispenseRatio, purchaseRatio, item);
        }

        /// <summary>
        /// Same payload and ratio layout as 1456, but raised when the purchase package quantity
        /// does not fit that ratio.
        /// </summary>
        [Event(1457, Message = "[{0}] Incorrect purchase package quantity for UOM ratio ({1}/{2}: {3}/{4}) for item {5}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void IncorrectPurchaseQuantityForRatio(string operation, string dispenseUnit, string purchaseUnit, int dispenseRatio, int purchaseRatio, string item)
        {
            WriteEvent(1457, operation, dispenseUnit, purchaseUnit, dispenseRatio, purchaseRatio, item);
        }

        [Event(1458, Message = "[{0}] Dispense or purchase UOM is not set for item {1}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void MissingItemUOM(string operation, string item)
        {
            WriteEvent(1458, operation, item);
        }

        /// <summary>
        /// The method name speaks of available quantity while the message calls the first value the
        /// picked quantity. The logged text follows the message, and the order is picked, total,
        /// action id.
        /// </summary>
        [Event(1459, Message = "Picked quantity {0} cannot be greater than total number of items {1} requested by action item {2}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void AvailableQuantityIsGreaterThanNumberOfAvailableItems(int availableQuantity, int totalQuantity, string actionId) {
            WriteEvent(1459, availableQuantity, totalQuantity, actionId);
        }

        /// <summary>
        /// assignedEntities is a single string, so several open orders must already be joined by
        /// the caller to appear inside the brackets.
        /// </summary>
        [Event(1460, Message = "[{0}] Failed because device [{1}] has assigned opened orders [{2}].", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void CannotDeleteDeviceWithOrderOpened(string operation, string entity, string assignedEntities)
        {
            WriteEvent(1460, operation, entity, assignedEntities);
        }

        /// <summary>
        /// The region code fills {2} and the stock fills {1}, so the code appears before the stock
        /// in the text.
        /// </summary>
        [Event(1461, Message = "[{0}] Region code '{2}' is too long in stock {1}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void RegionCodeTooLong(string operation, string stock, string regionCode)
        {
            WriteEvent(1461, operation, stock, regionCode);
        }

        /// <summary>
        /// Raised when a satellite stock names itself as its central stock. Only the operation and
        /// the stock are written.
        /// </summary>
        [Event(1462, Message = "[{0}] Satellite stock {1} cannot have itself as central stock.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void SatelliteStockHasCentralAsItself(string operation, string stock)
        {
            WriteEvent(1462, operation, stock);
        }

        [Event(1463, Message = "[{0}] item '{1}' in the transfer list '{2}' must have status Released or Outgoing.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void ItemStatusMustBeReleasedOrOutgoing(string operation, string itemid, string transferListId)
        {
            WriteEvent(1463, operation, itemid, transferListId);
        }

        /// <summary>
        /// Takes no parameters and uses the WriteEvent(int) overload, so the event carries no
        /// payload beyond its ID and fixed message.
        /// </summary>
        [Event(1464, Message = "Value of ReasonCodeForScrap property cannot be empty.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void ValueOfReasonCodeForScrapEmpty()
        {
            WriteEvent(1464);
        }

        /// <summary>
        /// The extension is shown quoted after the colon. The event does not record which
        /// extensions are allowed.
        /// </summary>
        [Event(1465, Message = "[{0}] Document {1} extension is not valid: '{2}'.", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void InvalidDocumentExtension(string operation, string document, string extension)
        {
            WriteEvent(1465, operation, document, extension);
        }

        /// <summary>
        /// The event ID steps from 1465 to 1468 here. The data argument is logged as given, so the
        /// rejected email text appears in the message.
        /// </summary>
        [Event(1468, Message = "{0}/Contact email is invalid ({1}).", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void ContactEmailIsInvalid(int customerId, string data)
        {
            WriteEvent(1468, customerId, data);
        }

        [Event(1469, Message = "[{0}] Stock location {1} must have a name.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void StockLocationMustHaveName(string operation, string location)
        {
            WriteEvent(1469, operation, location);
        }

        /// <summary>
        /// Only the item is recorded, not the account value or its allowed length.
        /// </summary>
        [Event(1470, Message = "{0}/[{1}] GL account of item {2} length exceeded.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void GLAccountMaximalLengthExceeded(int customerId, string operation, string item)
        {
            WriteEvent(1470, customerId, operation, item);
        }

        /// <summary>
        /// The quantity for service is passed as a string into {2}, and the list goes into {1}.
        /// </summary>
        [Event(1471, Message = "{0}/Item quantity for service [{2}] for list {1} cannot be less or equal than zero.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void QuantityForServiceCannotBeLessOrEqualThanZero(int customerId, string order, string qtyForService)
        {
            WriteEvent(1471, customerId, order, qtyForService);
        }

        /// <summary>
        /// Events 1472 and 1473 set no Level, Task or Tags, so they take whatever defaults
        /// EventAttribute gives those properties rather than the Warning level and StockOperations
        /// task used by the rest of this group.
        /// </summary>
        [Event(1472, Message = "{0}/Item [{1}] scrapped quantity must be less or equal to quantity picked.")]
        public void ScrappedQuantityHigherThanPickedQuantity(int customerId, string entity)
        {
            WriteEvent(1472, customerId, entity);
        }

        [Event(1473, Message = "{0}/Item [{1}] received quantity must be higher or equal to quantity restocked.")]
        public void ReceivedQuantityLessThanRestockedQuantity(int customerId, string entity)
        {
            WriteEvent(1473, customerId, entity);
        }

        /// <summary>
        /// The third argument fills the limit in the message, not the measured size, and being an
        /// int it cannot exceed Int32.MaxValue bytes. The document text fills the parenthesised
        /// {1}.
        /// </summary>
        [Event(1474, Message = "{0}/Maximum file size ({1}) exceeded allowed limit of {2} bytes.", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void MaximumFileSizeExceeded(int customerId, string document, int sizeInBytes)
        {
            WriteEvent(1474, customerId, document, sizeInBytes);
        }

        /// <summary>
        /// Reported when a serialized item instance with status InService is being added. Only the
        /// customer and the instance text are logged.
        /// </summary>
        [Event(1475, Message = "{0}/Cannot add serialized item instance '{1}' with instance status InService.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void CannotAddInstanceInServiceState(int customerId, string entity)
        {
            WriteEvent(1475, customerId, entity);
        }

        /// <summary>
        /// Events 1476 to 1479 share the "customer/[operation] Comment 'entity'" layout and report
        /// an empty comment, an overlong text, a missing serialized item instance ID, and an
        /// instance that does not exist.
        /// </summary>
        [Event(1476, Message = "{0}/[{1}] Comment '{2}' cannot be without text", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void CommentCannotBeWithoutText(int customerId, string operation, string entity)
        {
            WriteEvent(1476, customerId, operation, entity);
        }

        [Event(1477, Message = "{0}/[{1}] Comment '{2}' cannot saved because the text is too long.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void CommentMaximumLengthReached(int customerId, string operation, string entity)
        {
            WriteEvent(1477, customerId, operation, entity);
        }

        [Event(1478, Message = "{0}/[{1}] Comment '{2}' cannot saved because missing serialized item instance ID.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void CommentMissingSerializedItemInstanceId(int customerId, string operation, string entity)
        {
            WriteEvent(1478, customerId, operation, entity);
        }

        [Event(1479, Message = "{0}/[{1}] Comment '{2}' cannot saved because related serialized item instance does not exist.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void CommentNonExistentSerializedItemInstance(int customerId, string operation, string entity)
        {
            WriteEvent(1479, customerId, operation, entity);
        }

        /// <summary>
        /// The rejected status is shown quoted in {1}. Only the customer ID precedes it, with no
        /// operation label.
        /// </summary>
        [Event(1480, Message = "{0}: Cannot set status to '{1}' when instance is in device",Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void CannotSetStatusWhenInstanceIsInDevice(int customerId, string invalidStatus)
        {
            WriteEvent(1480, customerId, invalidStatus);
        }

        /// <summary>
        /// Only the document text is logged; the event records no stream details.
        /// </summary>
        [Event(1481, Message = "{0}/Document {1} must have a stream.", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void SerializedItemDocumentsMustHaveStreams(int customerId, string document)
        {
            WriteEvent(1481, customerId, document);
        }

        [Event(1482, Message = "{0}/Non existent serialized item instance of id = {1}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void NonExistentSerializedItemInstance(int customerId, string instanceId)
        {
            WriteEvent(1482, customerId, instanceId);
        }

        [Event(1483, Message = "{0}/Serialized item instance reference cannot be changed during serialized item document {1} update.", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void SerializedItemInstanceReferenceCannotBeChanged(int customerId, string document)
        {
            WriteEvent(1483, customerId, document);
        }

        /// <summary>
        /// This is the general form of the comment length event: the fourth argument names the
        /// property whose length was exceeded. Four values of mixed type are written through the
        /// params object[] overload.
        /// </summary>
        [Event(1484, Message = "{0}/[{1}] Entity '{2}' cannot saved because the {3} is too long.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void PropertyMaximumLengthReached(int customerId, string operation, string entity, string property)
        {
            WriteEvent(1484, customerId, operation, entity, property);
        }

        /// <summary>
        /// The third parameter is named exception and is a string, so callers pass already
        /// formatted exception text. EventSource payloads cannot hold an Exception object.
        /// </summary>
        [Event(1485, Message = "{0}/ {1} patch operation failed: {2}", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void PatchFailed(int customerId, string controllerName, string exception)
        {
            WriteEvent(1485, customerId, controllerName, exception);
        }

        /// <summary>
        /// Only the customer and the item entity are logged; neither the supplied Id nor the stored
        /// Id is included.
        /// </summary>
        [Event(1486, Message = "{0}/ Item's {1} ServiceCalibration.Id does not match the one from database.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void ServiceCalibrationIdMismatch(int customerId, string entity)
        {
            WriteEvent(1486, customerId, entity);
        }

        [Event(1487, Message = "{0}/ Show on sfi cannot be set for external documents (document {1}).", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void ShowOnSfiNotForExternalDocuments(int customerId, string document)
        {
            WriteEvent(1487, customerId, document);
        }

        /// <summary>
        /// Carries only the customer ID and uses WriteEvent(int, int). Nothing in the payload shows
        /// which cost allocation value was too long.
        /// </summary>
        [Event(1488, Message = "{0}/ Maximal length for cost allocation value is reached (during pick).", Level = EventLevel.Warning, Task = Tasks.StockOperations)]
        public void MaximalCAValueLengthReached(int customerId)
        {
            WriteEvent(1488, customerId);
        }

        /// <summary>
        /// Unlike event 1432, this variant includes the customer ID and places the operation in
        /// brackets after it.
        /// </summary>
        [Event(1489, Message = "{0}/[{1}] Gross price per piece cannot be negative number for item {2}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void GrossPricePerPieceCannotBeNegativeNumber(int customerId, string operation, string item)
        {
            WriteEvent(1489, customerId, operation, item);
        }

        [Event(1490, Message = "{0}/[{1}] Vendor gross price per piece is not allowed for assembly '{2}'.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidArgument)]
        public void VendorGrossPricePerPieceNotAllowedForAssembly(int customerId, string operation, string item)
        {
            WriteEvent(1490, customerId, operation, item);
        }

        /// <summary>
        /// The message requires both the loan time value and its unit, but the payload names only
        /// the item, not which of the two was missing.
        /// </summary>
        [Event(1491, Message = "{0}/[{1}] Loan time value and unit must be set for item {2}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void LoanTimeMustBeSpecified(int customerId, string operation, string item)
        {
            WriteEvent(1491, customerId, operation, item);
        }

        /// <summary>
        /// The item whose alternative was empty fills {2}. No text for the alternative itself is
        /// logged, since it is empty.
        /// </summary>
        [Event(1492, Message = "{0}/[{1}] Alternative item is empty string for item {2}.", Level = EventLevel.Warning, Task = Tasks.StockOperations, Tags = Tags.InvalidData)]
        public void AlternativeItemCannotBeEmpty(int customerId, string operation, string item)
        {
            WriteEvent(1492, customerId, operation, item);
        }
        #endregion
    }
}
