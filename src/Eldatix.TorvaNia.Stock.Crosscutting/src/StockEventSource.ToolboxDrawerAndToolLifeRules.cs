/*
 * Records warning events for stock data that is rejected or skipped: items, storage devices and
 * locations, tool life, cost allocation, pick lists, scrap and recycling, all written through .NET
 * EventSource. Each public method is one event. Its Event attribute holds the id, level, task,
 * message template and tags, and its body passes the id and the parameters, in declaration order,
 * to WriteEvent. These methods only record; they neither check data nor throw, so the caller
 * decides when a rule failed and then calls the matching method. Placeholders in each Message
 * refer to parameters by position, so {0} is always the first parameter, whatever order the text
 * shows them in.
 */
using Eldatix.TorvaNia.Domain.Services.EventSource;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IFailureEventSource, ISignalrEventSource, IEventSource
    {
        #region Warning Events

        /// <summary>
        /// Reports an item rejected for an empty category id. Unlike most templates here, the
        /// customer id sits outside the brackets: with customerId 7, operation "Import" and item
        /// "A-1" it renders "7/[Import] Cannot process Item A-1 with empty category id.".
        /// </summary>
        [Event((int)EventIds.CannotProcessItemWithEmptyCategoryId,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Cannot process Item {2} with empty category id.",
                Tags = Tags.CustomerId)]
        public void CannotProcessItemWithEmptyCategoryId(
            int customerId,
            string operation,
            string item)
        {
            // The id here must equal the attribute's id, and the arguments must follow the
            // parameter list. EventSource pairs payload fields with the method's parameters by
            // position, so reordering one side alone mislabels every logged field.
            WriteEvent((int)EventIds.CannotProcessItemWithEmptyCategoryId,
                customerId,
                operation,
                item);
        }

        /// <summary>
        /// Customer and operation share one bracket: 3, "Save", "Dev1" renders "[3/Save] Pick
        /// quantity type must be specified for device (Dev1)".
        /// </summary>
        [Event((int)EventIds.PickQuantityTypeMustBeSpecified,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "[{0}/{1}] Pick quantity type must be specified for device ({2})",
                Tags = Tags.CustomerId)]
        public void PickQuantityTypeMustBeSpecified(
            int customerId,
            string operation,
            string deviceName)
        {
            WriteEvent((int)EventIds.PickQuantityTypeMustBeSpecified,
                customerId,
                operation,
                deviceName);
        }

        /// <summary>
        /// Same shape and bracket layout as the pick quantity warning above; deviceName fills the
        /// parenthesised {2}.
        /// </summary>
        [Event((int)EventIds.ShowPriceAsMustBeSpecified,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "[{0}/{1}] Show price as must be specfied ({2})",
                Tags = Tags.CustomerId)]
        public void ShowPriceAsMustBeSpecified(
            int customerId,
            string operation,
            string deviceName)
        {
            WriteEvent((int)EventIds.ShowPriceAsMustBeSpecified,
                customerId,
                operation,
                deviceName);
        }

        /// <summary>
        /// Takes no customer id although it carries Tags.CustomerId, so {0} is the operation. By
        /// position, the location argument fills the quoted value slot {1} and the type argument
        /// fills the trailing {2}.
        /// </summary>
        [Event((int)EventIds.InvalidValueInLista2023Location,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "[{0}] Invalid value '{1}' in Lista2023 stock location {2}.",
                Tags = Tags.CustomerId)]
        public void InvalidValueInLista2023Location(
            string operation,
            string location,
            string type)
        {
            // The payload has three strings and no customer field, matching the three parameters.
            WriteEvent((int)EventIds.InvalidValueInLista2023Location,
                operation,
                location,
                type);
        }

        /// <summary>
        /// Sets no Tags, unlike most events in this region, so nothing is tagged for this one. The
        /// storage module value goes into {2}.
        /// </summary>
        [Event((int)EventIds.LDCStorageModuleShouldContainLocation,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] LDC storage module {2} should contain at least one location.")]
        public void LDCStorageModuleShouldContainLocation(
            int customerId,
            string operation,
            string storageModule)
        {
            WriteEvent((int)EventIds.LDCStorageModuleShouldContainLocation,
                customerId,
                operation,
                storageModule);
        }

        /// <summary>
        /// Tags come from TagOne rather than Tags.CustomerId. The third argument is the
        /// manufacturer value that customer features did not permit.
        /// </summary>
        [Event((int)EventIds.StorageDeviceManufacturerNotAllowed,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Storage device manufacturer {2} not allowed by customer features.",
                Tags = TagOne)]
        public void StorageDeviceManufacturerNotAllowed(
            int customerId,
            string operation,
            string storageDeviceManufacturer)
        {
            WriteEvent((int)EventIds.StorageDeviceManufacturerNotAllowed,
                customerId,
                operation,
                storageDeviceManufacturer);
        }

        /// <summary>
        /// Has no operation parameter, so the text begins "customerId/Storage device". {2} is the
        /// incoming manufacturer and {3} the one already stored on the device, so callers must pass
        /// the new value before the original.
        /// </summary>
        [Event((int)EventIds.StorageDeviceCannotBeUpdatedDueToDifferentManufacturer,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/Storage device {1} cannot be updated because it has a different manufactuer ({2}) than the existing ({3})",
                Tags = Tags.CustomerId)]
        public void StorageDeviceCannotBeUpdatedDueToDifferentManufacturer(
            int customerId,
            string storageDevice,
            string manufacturer,
            string originalManufacturer)
        {
            // Five payload values: the id followed by the four parameters in order.
            WriteEvent((int)EventIds.StorageDeviceCannotBeUpdatedDueToDifferentManufacturer,
                customerId,
                storageDevice,
                manufacturer,
                originalManufacturer);
        }

        /// <summary>
        /// This event and the next two share one signature: customer id, operation and a free-form
        /// error string shown as {2}. Only the event id and the noun in the text (storage module,
        /// location, storage device) tell them apart.
        /// </summary>
        [Event((int)EventIds.InvalidValueInSignifiToolboxStorageModule,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Invalid value {2} in Signifi Toolbox stock storage module.",
                Tags = Tags.CustomerId)]
        public void InvalidValueInSignifiToolboxStorageModule(
            int customerId,
            string operation,
            string error)
        {
            WriteEvent((int)EventIds.InvalidValueInSignifiToolboxStorageModule,
                customerId,
                operation,
                error);
        }

        /// <summary>
        /// Same pattern as the storage module event, for a Signifi Toolbox location.
        /// </summary>
        [Event((int)EventIds.InvalidValueInSignifiToolboxLocation,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Invalid value {2} in Signifi Toolbox stock location.",
                Tags = Tags.CustomerId)]
        public void InvalidValueInSignifiToolboxLocation(
            int customerId,
            string operation,
            string error)
        {
            WriteEvent((int)EventIds.InvalidValueInSignifiToolboxLocation,
                customerId,
                operation,
                error);
        }

        /// <summary>
        /// Same pattern again, for the Signifi Toolbox storage device itself.
        /// </summary>
        [Event((int)EventIds.InvalidValueInSignifiToolboxStorageDevice,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Invalid value {2} in Signifi Toolbox stock storage device.",
                Tags = Tags.CustomerId)]
        public void InvalidValueInSignifiToolboxStorageDevice(
            int customerId,
            string operation,
            string error)
        {
            WriteEvent((int)EventIds.InvalidValueInSignifiToolboxStorageDevice,
                customerId,
                operation,
                error);
        }

        /// <summary>
        /// A two-field event with no operation; the customer id appears alone in brackets. Customer
        /// 1 and item "42" render "[1] Item id=42 already has bar code assigned.".
        /// </summary>
        [Event((int)EventIds.ItemBarCodeExists,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "[{0}] Item id={1} already has bar code assigned.",
                Tags = Tags.CustomerId)]
        public void ItemBarCodeExists(
            int customerId,
            string itemId)
        {
            WriteEvent((int)EventIds.ItemBarCodeExists,
                customerId,
                itemId);
        }

        /// <summary>
        /// The template shows {3} (entity) before {2} (value). With 4, "Upd", "-2", "T9" the tail
        /// reads "Item T9, value -2.". The value is a string, so callers format the number
        /// themselves.
        /// </summary>
        [Event((int)EventIds.ToolLifeValuePositiveNumbersOnly,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Serialized Assembly ToolLife Value can be positive number higher than zero only. Item {3}, value {2}.",
                Tags = Tags.CustomerId)]
        public void ToolLifeValuePositiveNumbersOnly(
            int customerId,
            string operation,
            string value,
            string entity)
        {
            // The argument order here is value then entity, matching the parameters, not the order
            // in the message.
            WriteEvent((int)EventIds.ToolLifeValuePositiveNumbersOnly,
                customerId,
                operation,
                value,
                entity);
        }

        /// <summary>
        /// The serial number of the blocked instance goes into {2} inside the parenthesised suffix.
        /// </summary>
        [Event((int)EventIds.ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Serialized Assembly instance ToolLifeComsumed cannot be updated due to InstanceStatus. (Serial number: {2})",
                Tags = Tags.CustomerId)]
        public void ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus(
            int customerId,
            string operation,
            string serialNumber)
        {
            WriteEvent((int)EventIds.ToolLifeConsumedCannotBeUpdatedDueToInstanceStatus,
                customerId,
                operation,
                serialNumber);
        }

        /// <summary>
        /// No operation parameter; the entity string fills {1} after the "customerId/" prefix.
        /// </summary>
        [Event((int)EventIds.CannotChangeToolLifeFeatureDisabled,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/Tool life cannot be changed. Feature is not available. (Entity: {1})",
                Tags = Tags.CustomerId)]
        public void CannotChangeToolLifeFeatureDisabled(
            int customerId,
            string entity)
        {
            WriteEvent((int)EventIds.CannotChangeToolLifeFeatureDisabled,
                customerId,
                entity);
        }

        /// <summary>
        /// Same two-field shape as the tool life feature warning: customer id, then the entity
        /// whose bar code was too long.
        /// </summary>
        [Event((int)EventIds.CannotSetBarCodeTooLong,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/Barcode cannot be set (too long, Entity: {1})",
                Tags = Tags.CustomerId)]
        public void CannotSetBarCodeTooLong(
            int customerId,
            string entity)
        {
            WriteEvent((int)EventIds.CannotSetBarCodeTooLong,
                customerId,
                entity);
        }

        /// <summary>
        /// Cost allocation warning with the common customer/operation/entity shape; the entity
        /// fills the "(Entity: ...)" suffix.
        /// </summary>
        [Event((int)EventIds.CostAllocationDefinitionValueMissing,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Cost allocation definition value is missing. (Entity: {2})",
                Tags = Tags.CustomerId)]
        public void CostAllocationDefinitionValueMissing(
            int customerId,
            string operation,
            string entity)
        {
            WriteEvent((int)EventIds.CostAllocationDefinitionValueMissing,
                customerId,
                operation,
                entity);
        }

        /// <summary>
        /// Same shape as the missing definition value warning, for a missing cost allocation
        /// instance id.
        /// </summary>
        [Event((int)EventIds.CostAllocationInstanceIdMissing,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Cost allocation InstanceId is missing. (Entity: {2})",
                Tags = Tags.CustomerId)]
        public void CostAllocationInstanceIdMissing(
            int customerId,
            string operation,
            string entity)
        {
            WriteEvent((int)EventIds.CostAllocationInstanceIdMissing,
                customerId,
                operation,
                entity);
        }

        /// <summary>
        /// The relation fills {2} in the middle of the sentence and the entity id fills {3} at the
        /// end, so the argument order follows that split.
        /// </summary>
        [Event((int)EventIds.CostAllocationRelationIdMissing,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Cost allocation instance {2} relation id is missing. (Entity id: {3})",
                Tags = Tags.CustomerId)]
        public void CostAllocationRelationIdMissing(
            int customerId,
            string operation,
            string relation,
            string entityId)
        {
            WriteEvent((int)EventIds.CostAllocationRelationIdMissing,
                customerId,
                operation,
                relation,
                entityId);
        }

        /// <summary>
        /// Logged when an update tries to change the IsFixed property of a cost allocation level
        /// type; the entity fills {2}.
        /// </summary>
        [Event((int)EventIds.CostAllocationLevelTypeIsFixedChanged,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Cost allocation level type IsFixed property cannot be updated. (Entity: {2})",
                Tags = Tags.CustomerId)]
        public void CostAllocationLevelTypeIsFixedChanged(
            int customerId,
            string operation,
            string entity)
        {
            WriteEvent((int)EventIds.CostAllocationLevelTypeIsFixedChanged,
                customerId,
                operation,
                entity);
        }

        /// <summary>
        /// The last parameter is an int, so this event's payload mixes integer and string fields.
        /// The storage device id is a string in {2} and the extension id an int in {3}.
        /// </summary>
        [Event((int)EventIds.IncorrectMachineNumberForStorageDevice,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Incorrect machine number for modula storage device (storageDeviceId: {2}, extension Id: {3})",
                Tags = Tags.CustomerId)]
        public void IncorrectMachineNumberForStorageDevice(int customerId, string operation, string id, int extensionId)
        {
            // Passing extensionId as an int keeps the payload field numeric, matching the declared
            // parameter type.
            WriteEvent((int)EventIds.IncorrectMachineNumberForStorageDevice,
                    customerId,
                    operation,
                    id,
                    extensionId);
        }

        /// <summary>
        /// operation is the last parameter but appears as {3} inside the brackets, and the storage
        /// device {1} comes last in the text. Example: 2, "SD4", "A7", "Sync" renders "2/[Sync]
        /// Opening address 'A7' has to be number on storage device (SD4)".
        /// </summary>
        [Event((int)EventIds.IncorrectOpeningAddress,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{3}] Opening address '{2}' has to be number on storage device ({1})",
                Tags = Tags.CustomerId)]
        public void IncorrectOpeningAddress(int customerId, string storageDevice, string openingAddress, string operation)
        {
            // Arguments follow the parameter order (customerId, storageDevice, openingAddress,
            // operation), not the order they appear in the message.
            WriteEvent((int)EventIds.IncorrectOpeningAddress, customerId, storageDevice, openingAddress, operation);
        }

        /// <summary>
        /// Uses TagOne, and the template has no slash between {0} and [{1}]. Customer 6 and
        /// operation "Add" render "6[Add] Spare part relation ...".
        /// </summary>
        [Event((int)EventIds.ItemSparePartAlreadyExist,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}[{1}] Spare part relation with item id = {2} already exists.",
               Tags = TagOne)]
        public void ItemSparePartAlreadyExist(
            int customerId,
            string operation,
            string itemId)
        {
            WriteEvent((int)EventIds.ItemSparePartAlreadyExist,
                customerId,
                operation,
                itemId);
        }

        /// <summary>
        /// The drawer position is a short and is printed as the address. There is no operation
        /// parameter. The text says the drawer definition is skipped, so the caller is expected to
        /// carry on past it.
        /// </summary>
        [Event((int)EventIds.InvalidDrawerDefinitionInSignifiToolboxConfiguration,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/ Skipping invalid drawer definition (address={1}) in Signifi Toolbox configuration.",
                Tags = Tags.CustomerId)]
        public void InvalidDrawerDefinitionInSignifiToolboxConfiguration(
            int customerId,
            short drawerPosition)
        {
            // drawerPosition goes into the payload as a 16-bit field, matching its declared short
            // type.
            WriteEvent((int)EventIds.InvalidDrawerDefinitionInSignifiToolboxConfiguration,
                customerId,
                drawerPosition);
        }

        /// <summary>
        /// Names the storage device in quotes as {2}; the operation is bracketed in {1}.
        /// </summary>
        [Event((int)EventIds.InvalidNumberOfLocations,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Invalid number of locations for storage device '{2}'.",
                Tags = Tags.CustomerId)]
        public void InvalidNumberOfLocations(
            int customerId,
            string operation,
            string storageDevice)
        {
            WriteEvent((int)EventIds.InvalidNumberOfLocations,
                customerId,
                operation,
                storageDevice);
        }

        /// <summary>
        /// Both parameters are ints. Customer 9 with count 500 renders "9/Max items count is
        /// reached (No of items 500).".
        /// </summary>
        [Event((int)EventIds.MaxItemsCountReached,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/Max items count is reached (No of items {1}).",
                Tags = Tags.CustomerId)]
        public void MaxItemsCountReached(
                   int customerId,
                   int currentCount)
        {
            WriteEvent((int)EventIds.MaxItemsCountReached,
                customerId,
                currentCount);
        }

        /// <summary>
        /// The text shows entity {3} before storage device {2}, and the provided quantity {4} is an
        /// int. With 1, "Set", "SD2", "L5", 3 it renders "1/[Set] Maximal quantity for 'L5' is
        /// limited to 1 in storage device 'SD2', provided: '3'.".
        /// </summary>
        [Event((int)EventIds.MaximumQuantityLimitedToOne,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Maximal quantity for '{3}' is limited to 1 in storage device '{2}', provided: '{4}'.",
                Tags = Tags.CustomerId)]
        public void MaximumQuantityLimitedToOne(
            int customerId,
            string operation,
            string storageDevice,
            string entity,
            int realQuantity
            )
        {
            // The int realQuantity is passed last, so the payload ends with a numeric field after
            // four leading values.
            WriteEvent((int)EventIds.MaximumQuantityLimitedToOne,
                customerId,
                operation,
                storageDevice,
                entity,
                realQuantity);
        }

        /// <summary>
        /// Sets no Tags. assignedInEntity names the kind of place shown in {3}, and
        /// assignedEntities is one string listed inside the square brackets as {4}, so callers join
        /// several entries themselves.
        /// </summary>
        [Event((int)EventIds.CannotDeleteItemAssignedIn,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Failed because item {2} is assigned in {3} [{4}].")]
        public void CannotDeleteItemAssignedIn(
            int customerId,
            string operation,
            string entity,
            string assignedInEntity,
            string assignedEntities)
        {
            WriteEvent((int)EventIds.CannotDeleteItemAssignedIn,
                customerId,
                operation,
                entity,
                assignedInEntity,
                assignedEntities);
        }

        /// <summary>
        /// Sets no Tags and has no slash after the customer id. The level type fills {2} and the
        /// cost allocation definition {3}.
        /// </summary>
        [Event((int)EventIds.InvalidLevelTypeForAllowCustomValue,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}[{1}] AllowCustomValue is not allowed for {2} level type (CA definition: {3}).")]
        public void InvalidLevelTypeForAllowCustomValue(
            int customerId,
            string operation,
            string levelType,
            string caDefinition)
        {
            WriteEvent((int)EventIds.InvalidLevelTypeForAllowCustomValue,
                customerId,
                operation,
                levelType,
                caDefinition);
        }

        /// <summary>
        /// Sets no Tags. {2} is the definition that already holds a custom value and {3} the one
        /// being saved, so callers pass the existing definition first.
        /// </summary>
        [Event((int)EventIds.ExistingAllowCustomValueFound,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] value set as custom already found for CA definition {2} (CA definition: {3}).")]
        public void ExistingAllowCustomValueFound(
            int customerId,
            string operation,
            string caDefinitionExisting,
            string caDefinition)
        {
            WriteEvent((int)EventIds.ExistingAllowCustomValueFound,
                customerId,
                operation,
                caDefinitionExisting,
                caDefinition);
        }

        /// <summary>
        /// levelId is printed as the step {3}, definition as {4}, and the pick list name {2} is
        /// quoted at the end of the sentence.
        /// </summary>
        [Event((int)EventIds.CAValueNotSetForDefinition,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] CA value if not set for step {3} and definition {4} in PickList '{2}'.",
                Tags = Tags.CustomerId)]
        public void CAValueNotSetForDefinition(
            int customerId,
            string operation,
            string pickListName,
            string levelId,
            string definition
            )
        {
            WriteEvent((int)EventIds.CAValueNotSetForDefinition,
                customerId,
                operation,
                pickListName,
                levelId,
                definition);
        }

        /// <summary>
        /// The unit value fills {2}; the template has no slash between the customer id and the
        /// operation.
        /// </summary>
        [Event((int)EventIds.CostAllocationInstanceAlreadyExistsAtThisLevel,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] Cost allocation unit {2} already exists at this level.",
                Tags = Tags.CustomerId)]
        public void CostAllocationInstanceAlreadyExistsAtThisLevel(
                   int customerId,
                   string operation,
                   string unit)
        {
            WriteEvent((int)EventIds.CostAllocationInstanceAlreadyExistsAtThisLevel,
                customerId,
                operation,
                unit);
        }

        /// <summary>
        /// Has no customer id even though it carries Tags.CustomerId. {0} is the operation, {1} the
        /// storage device id and {2} the shared serial number.
        /// </summary>
        [Event((int)EventIds.MultipleStorageDevicesWithSameSerialNumber,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "[{0}] Multiple storage devices with the same serial number (storageDeviceId: {1}, serial number: {2})",
                Tags = Tags.CustomerId)]
        public void MultipleStorageDevicesWithSameSerialNumber(
            string operation,
            string id,
            string serialNumber)
        {
            WriteEvent((int)EventIds.MultipleStorageDevicesWithSameSerialNumber,
                operation,
                id,
                serialNumber);
        }

        /// <summary>
        /// The item fills {2}; the text covers both create and update.
        /// </summary>
        [Event((int)EventIds.CannotCreateOrUpdateItemWithStatusOutgoing,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] Cannot create or update item {2} into status outgoing.",
                Tags = Tags.CustomerId)]
        public void CannotCreateOrUpdateItemWithStatusOutgoing(
            int customerId,
            string operation,
            string item)
        {
            WriteEvent((int)EventIds.CannotCreateOrUpdateItemWithStatusOutgoing,
                customerId,
                operation,
                item);
        }

        /// <summary>
        /// The item {3} is printed before the pick list {2}, so the argument order differs from the
        /// order shown in the text.
        /// </summary>
        [Event((int)EventIds.PickListItemNotFound,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] Cannot find item '{3}' for pick list {2}.",
                Tags = Tags.CustomerId)]
        public void PickListItemNotFound(
            int customerId,
            string operation,
            string pickList,
            string item)
        {
            WriteEvent((int)EventIds.PickListItemNotFound,
                customerId,
                operation,
                pickList,
                item);
        }

        /// <summary>
        /// Has no operation: value, property and entity id fill {1}, {2} and {3}. With 3, "x",
        /// "MinQty", "I7" it renders "3/Invalid value 'x' of property 'MinQty' for stock
        /// optimization patch of entity 'I7'.".
        /// </summary>
        [Event((int)EventIds.InvalidValueForStockOptimizationPatch,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/Invalid value '{1}' of property '{2}' for stock optimization patch of entity '{3}'.",
                Tags = Tags.CustomerId)]
        public void InvalidValueForStockOptimizationPatch(int customerId, string value, string property, string id)
        {
            WriteEvent((int)EventIds.InvalidValueForStockOptimizationPatch, customerId, value, property, id);
        }

        /// <summary>
        /// The translation {3} is quoted ahead of the item {2}.
        /// </summary>
        [Event((int)EventIds.ItemTranslationTooLong,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}/[{1}] Translation '{3}' is too long in item {2}.",
               Tags = Tags.CustomerId)]
        public void ItemTranslationTooLong(
            int customerId,
            string operation,
            string item,
            string translation)
        {
            WriteEvent((int)EventIds.ItemTranslationTooLong,
                customerId,
                operation,
                item,
                translation);
        }

        /// <summary>
        /// The entity fills {2} and the rejected new item id {3}.
        /// </summary>
        [Event((int)EventIds.CannotChangeItemTranslationItemId,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}/[{1}] ItemId of {2} cannot be changed to {3}.",
               Tags = Tags.CustomerId)]
        public void CannotChangeItemTranslationItemId(
           int customerId,
           string operation,
           string entity,
           string newValue)
        {
            WriteEvent((int)EventIds.CannotChangeItemTranslationItemId,
                customerId,
                operation,
                entity,
                newValue);
        }

        /// <summary>
        /// Takes neither a customer id nor Tags; only the operation and the assembly item are
        /// recorded.
        /// </summary>
        [Event((int)EventIds.CannotOrderAssemblyItemDirectlyToSatellite,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "[{0}] Cannot have order direct to satellite flag for assembly item ({1}).")]
        public void CannotOrderAssemblyItemDirectlyToSatellite(
            string operation,
            string item)
        {
            WriteEvent((int)EventIds.CannotOrderAssemblyItemDirectlyToSatellite,
                operation,
                item);
        }

        /// <summary>
        /// Five string fields. The inventory that blocks disabling the location comes last, as {4}.
        /// </summary>
        [Event((int)EventIds.CannotDisableLocationFromActiveInventory,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] Cannot disable location if there is inventory (storage device: '{2}', location: '{3}', inventory: '{4}').",
                Tags = Tags.CustomerId)]
        public void CannotDisableLocationFromActiveInventory(
            int customerId,
            string operation,
            string storageDevice,
            string stockLocation,
            string inventory)
        {
            WriteEvent((int)EventIds.CannotDisableLocationFromActiveInventory,
                customerId,
                operation,
                storageDevice,
                stockLocation,
                inventory);
        }

        /// <summary>
        /// Records only the customer and the operation; the message names no entity.
        /// </summary>
        [Event((int)EventIds.CAHierarchyIsNotCompleted,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] CA hierachy defined in the excel file is not completed.",
                Tags = Tags.CustomerId)]
        public void CAHierarchyIsNotCompleted(
            int customerId,
            string operation)
        {
            WriteEvent((int)EventIds.CAHierarchyIsNotCompleted,
                customerId,
                operation);
        }

        /// <summary>
        /// order is an int step position shown as {3}, and the CA value being looked up is quoted
        /// as {2}.
        /// </summary>
        [Event((int)EventIds.CAHierarchyValueNotFound,
           Level = EventLevel.Warning,
           Task = Tasks.Stock,
           Message = "{0}/[{1}] Unable to find CA value '{2}' on step order {3} in the hierarchy.",
           Tags = Tags.CustomerId)]
        public void CAHierarchyValueNotFound(
            int customerId,
            string operation,
            string value,
            int order)
        {
            WriteEvent((int)EventIds.CAHierarchyValueNotFound,
                customerId,
                operation,
                value,
                order);
        }

        /// <summary>
        /// The pick id fills {2}, inside the "(required pick=...)" suffix.
        /// </summary>
        [Event((int)EventIds.ScrapCannotBePerformedWithoutPicks,
              Level = EventLevel.Warning,
              Task = Tasks.Stock,
              Message = "{0}[{1}] Scrap cannot be performed without picks to scrap (required pick={2}).",
              Tags = Tags.CustomerId)]
        public void ScrapCannotBePerformedWithoutPicks(
            int customerId,
            string operation,
            string pickId)
        {
            WriteEvent((int)EventIds.ScrapCannotBePerformedWithoutPicks,
                customerId,
                operation,
                pickId);
        }

        /// <summary>
        /// Sets no Level, Task or Tags, so it takes the Event attribute defaults rather than the
        /// Warning level of its neighbours. The pick fills {2} and the int quantity {3}.
        /// </summary>
        [Event((int)EventIds.InvalidScrappedQuantity,
              Message = "{0}/[{1}] Scrap quantity {3} is not valid (pick {2}).")]
        public void InvalidScrappedQuantity(
            int customerId,
            string operation,
            string pick,
            int quantity)
        {
            // quantity is passed as an int, so the payload ends with a numeric field.
            WriteEvent((int)EventIds.InvalidScrappedQuantity,
                customerId,
                operation,
                pick,
                quantity);
        }

        /// <summary>
        /// The generic drawer entity fills {2}; the event carries no reason.
        /// </summary>
        [Event((int)EventIds.GenericDrawerCannotBeCreated,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Generic Drawer {2} cannot be created.",
                Tags = Tags.CustomerId)]
        public void GenericDrawerCannotBeCreated(
            int customerId,
            string operation,
            string entity)
        {
            WriteEvent((int)EventIds.GenericDrawerCannotBeCreated,
                customerId,
                operation,
                entity);
        }

        /// <summary>
        /// Same shape as the drawer creation warning, for an update that changes the drawer's COM
        /// port.
        /// </summary>
        [Event((int)EventIds.GenericDrawerCOMCannotBeChanged,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Generic Drawer {2} COM port cannot be changed during update.",
                Tags = Tags.CustomerId)]
        public void GenericDrawerCOMCannotBeChanged(
            int customerId,
            string operation,
            string entity)
        {
            WriteEvent((int)EventIds.GenericDrawerCOMCannotBeChanged,
                customerId,
                operation,
                entity);
        }

        /// <summary>
        /// The entity type fills {2} and its id is quoted as {3}. Customer 2, operation "Undo",
        /// "Item", "9" render "2/[Undo] Cannot undelete non-deleted Item '9'.".
        /// </summary>
        [Event((int)EventIds.CannotUndeleteEntity,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Cannot undelete non-deleted {2} '{3}'.",
                Tags = Tags.CustomerId)]
        public void CannotUndeleteEntity(
            int customerId,
            string operation,
            string entityType,
            string entityId)
        {
            WriteEvent((int)EventIds.CannotUndeleteEntity,
                customerId,
                operation,
                entityType,
                entityId);
        }

        /// <summary>
        /// Uses TagOne. The module address {2} is printed after the location id {3}.
        /// </summary>
        [Event((int)EventIds.InvalidTX750ThroughLocations,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] TX750 location '{3}' in storage module '{2}' cannot have IsThrough flag",
                Tags = TagOne)]
        public void InvalidTX750ThroughLocations(
            int customerId,
            string operation,
            string moduleAddress,
            string entityId)
        {
            WriteEvent((int)EventIds.InvalidTX750ThroughLocations,
                customerId,
                operation,
                moduleAddress,
                entityId);
        }

        /// <summary>
        /// Uses TagOne. The manufacturer argument fills the device slot {2}, and the location's
        /// entity id fills {3}.
        /// </summary>
        [Event((int)EventIds.InvalidThroughFlagDeviceCombination,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] Cannot set IsThrough flag for device {2} (location {3})",
                Tags = TagOne)]
        public void InvalidThroughFlagDeviceCombination(
            int customerId,
            string operation,
            string manufacturer,
            string entityId)
        {
            WriteEvent((int)EventIds.InvalidThroughFlagDeviceCombination,
                customerId,
                operation,
                manufacturer,
                entityId);
        }

        /// <summary>
        /// The item fills {2} and the location {3}.
        /// </summary>
        [Event((int)EventIds.ItemMaxQuantityIsDifferentInAssignmentToLocation,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] Item '{2}' max quantity is not the same in assignment tolocation '{3}'.",
                Tags = Tags.CustomerId)]
        public void ItemMaxQuantityIsDifferentInAssignmentToLocation(
            int customerId,
            string operation,
            string item,
            string location)
        {
            WriteEvent((int)EventIds.ItemMaxQuantityIsDifferentInAssignmentToLocation,
                customerId,
                operation,
                item,
                location);
        }

        /// <summary>
        /// This event and the next share one five-parameter shape (customer, operation, item,
        /// location, rule); they differ only in id, wording and quoting of the values.
        /// </summary>
        [Event((int)EventIds.MultiruleNotAllowedForSerializedItem,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] Multirule location assignment not allowed for serial item {2}, location {3}, rule {4}.",
                Tags = Tags.CustomerId)]
        public void MultiruleNotAllowedForSerializedItem(
            int customerId,
            string operation,
            string item,
            string location,
            string rule)
        {
            WriteEvent((int)EventIds.MultiruleNotAllowedForSerializedItem,
                customerId,
                operation,
                item,
                location,
                rule);
        }

        /// <summary>
        /// Same parameters as the serialized item rule warning; here item and location are quoted
        /// and the rule is not.
        /// </summary>
        [Event((int)EventIds.MultiruleNotAllowedCoilDevices,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}[{1}] Multirule location assignments not allowed for coil storage devices (item='{2}', location='{3}', rule={4}).",
                Tags = Tags.CustomerId)]
        public void MultiruleNotAllowedCoilDevices(
            int customerId,
            string operation,
            string item,
            string location,
            string rule)
        {
            WriteEvent((int)EventIds.MultiruleNotAllowedCoilDevices,
                customerId,
                operation,
                item,
                location,
                rule);
        }

        /// <summary>
        /// The location assignment entity fills {2} and the rejected rule {3}.
        /// </summary>
        [Event((int)EventIds.SerialItemRuleIsRestrictedToAny,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Serial items have rule restricted to Any for location assignment {2} (current rule = {3}).",
                Tags = Tags.CustomerId)]
        public void SerialItemRuleIsRestrictedToAny(
            int customerId,
            string operation,
            string entity,
            string currentRule)
        {
            WriteEvent((int)EventIds.SerialItemRuleIsRestrictedToAny,
                customerId,
                operation,
                entity,
                currentRule);
        }

        /// <summary>
        /// The serial number {2} is printed after the item {3}, so the argument order differs from
        /// the order in the text.
        /// </summary>
        [Event((int)EventIds.SerialInstanceStatusIsMissing,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}/[{1}] Serial instance status is missing for item '{3}' and serial no '{2}'.",
               Tags = Tags.CustomerId)]
        public void SerialInstanceStatusIsMissing(
            int customerId,
            string operation,
            string serialNumber,
            string item)
        {
            WriteEvent((int)EventIds.SerialInstanceStatusIsMissing,
                customerId,
                operation,
                serialNumber,
                item);
        }

        /// <summary>
        /// The quoted value {3} is the rejected RestockFromService setting and {2} the item,
        /// following the order in the text.
        /// </summary>
        [Event((int)EventIds.RestockFromServiceValueNotValid,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}/[{1}] RestockFromService value '{3}' for Item {2} is not valid, should be set for durables and null for consumables.",
               Tags = Tags.CustomerId)]
        public void RestockFromServiceValueNotValid(
            int customerId,
            string operation,
            string item,
            string restockFromServiceValue)
        {
            WriteEvent((int)EventIds.RestockFromServiceValueNotValid,
                customerId,
                operation,
                item,
                restockFromServiceValue);
        }

        /// <summary>
        /// Has no customer id although it is tagged with Tags.CustomerId. {1} is the name of the
        /// missing property and {2} the device.
        /// </summary>
        [Event((int)EventIds.StorageDevicePropertyMissing,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "[{0}] Property {1} is required on storage device ({2})",
                Tags = Tags.CustomerId)]
        public void StorageDevicePropertyMissing(
            string operation,
            string propertyName,
            string storageDevice)
        {
            WriteEvent((int)EventIds.StorageDevicePropertyMissing,
                operation,
                propertyName,
                storageDevice);
        }

        /// <summary>
        /// A compact one-line declaration; the device id fills the parenthesised {2}.
        /// </summary>
        [Event((int)EventIds.RecycleLocationMissing,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Recycle location is missing (device '{2}')",
                Tags = Tags.CustomerId)]
        public void RecycleLocationMissing(int customerId, string operation, string deviceId)
        {
            WriteEvent((int)EventIds.RecycleLocationMissing, customerId, operation, deviceId);
        }

        /// <summary>
        /// Only customer and operation are recorded; the text blames the customer's recycle
        /// setting.
        /// </summary>
        [Event((int)EventIds.RecycleNotActivated,
                Level = EventLevel.Warning,
                Task = Tasks.Stock,
                Message = "{0}/[{1}] Recycle is not active for this customer",
                Tags = Tags.CustomerId)]
        public void RecycleNotActivated(int customerId, string operation)
        {
            WriteEvent((int)EventIds.RecycleNotActivated, customerId, operation);
        }

        /// <summary>
        /// Paired with the next event: this one covers a tray device that lacks the grid size, and
        /// the next a non-tray device that has one.
        /// </summary>
        [Event((int)EventIds.TrayGridSizeIsMissingOnTrayStorageDevice,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}/[{1}] TryGridSize is missing on tray storage device ({2})",
               Tags = Tags.CustomerId)]
        public void TrayGridSizeIsMissingOnTrayStorageDevice(int customerId, string operation, string storageDevice)
        {
            WriteEvent((int)EventIds.TrayGridSizeIsMissingOnTrayStorageDevice,
                customerId,
                operation,
                storageDevice);
        }

        /// <summary>
        /// The counterpart of the missing grid size warning, for a storage device that is not a
        /// tray.
        /// </summary>
        [Event((int)EventIds.TrayGridSizeNotAllowed,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}/[{1}] TryGridSize is not allowed for non-tray storage device ({2})",
               Tags = Tags.CustomerId)]
        public void TrayGridSizeNotAllowed(int customerId, string operation, string storageDevice)
        {
            WriteEvent((int)EventIds.TrayGridSizeNotAllowed, customerId, operation, storageDevice);
        }

        /// <summary>
        /// quantity is an int and is quoted as {2}: 4, "Adj", -1 renders "4/[Adj] Invalid quantity
        /// value '-1'".
        /// </summary>
        [Event((int)EventIds.InvalidQuantityValue,
              Level = EventLevel.Warning,
              Task = Tasks.Stock,
              Message = "{0}/[{1}] Invalid quantity value '{2}'",
              Tags = Tags.CustomerId)]
        public void InvalidQuantityValue(int customerId, string operation, int quantity)
        {
            WriteEvent((int)EventIds.InvalidQuantityValue, customerId, operation, quantity);
        }

        /// <summary>
        /// The defined item fills {2}; only the customer and the operation come with it.
        /// </summary>
        [Event((int)EventIds.DefinedItemCannotBeAdjusted,
              Level = EventLevel.Warning,
              Task = Tasks.Stock,
              Message = "{0}/[{1}] Quantity of defined item {2} cannot be adjusted.",
              Tags = Tags.CustomerId)]
        public void DefinedItemCannotBeAdjusted(int customerId, string operation, string item)
        {
            WriteEvent((int)EventIds.DefinedItemCannotBeAdjusted, customerId, operation, item);
        }

        /// <summary>
        /// A general form of the opening address warning: property name {3} and value {4} are
        /// printed before the device {2}. With 1, "Sync", "SD9", "Port", "x" it renders "1/[Sync]
        /// Port 'x' has to be number on storage device (SD9)".
        /// </summary>
        [Event((int)EventIds.IncorrectNumberProperty,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}/[{1}] {3} '{4}' has to be number on storage device ({2})",
               Tags = Tags.CustomerId)]
        public void IncorrectNumberProperty(int customerId, string operation, string storageDevice, string propertyName, string propertyValue)
        {
            // Arguments follow the parameter order, not the order they appear in the text, as with
            // the opening address event.
            WriteEvent((int)EventIds.IncorrectNumberProperty, customerId, operation, storageDevice, propertyName, propertyValue);
        }

        /// <summary>
        /// The location assignment fills {2} and the serial item {3}.
        /// </summary>
        [Event((int)EventIds.LotNumberNotAllowedForSerialItems,
               Level = EventLevel.Warning,
               Task = Tasks.Stock,
               Message = "{0}/[{1}] Lot number is not allowed for location assignment '{2}' of serial item '{3}'.",
               Tags = Tags.CustomerId)]
        public void LotNumberNotAllowedForSerialItems(int customerId, string operation, string entity, string item)
        {
            WriteEvent((int)EventIds.LotNumberNotAllowedForSerialItems, customerId, operation, entity, item);
        }
        #endregion

    }
}
