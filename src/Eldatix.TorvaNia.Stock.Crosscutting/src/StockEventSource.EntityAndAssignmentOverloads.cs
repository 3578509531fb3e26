/*
 * Adapts stock domain objects to the simple payloads that the stock event source's failure events
 * take. Each overload is marked [NonEvent] so that EventSource leaves it out of the event
 * manifest. Each one turns entities, assignments, quantities and the operation into strings or
 * integers. It then calls a method taking those values, which C# overload resolution selects by
 * the argument types. Most conversions use the null-conditional operator, so a missing object is
 * passed on as a null string rather than throwing. A few wrappers read members directly and
 * therefore need a non-null argument.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;
using System.Diagnostics.Tracing;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    /// <summary>
    /// Event source for stock related events.
    /// </summary>
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        [NonEvent]
        public void LoanTimeCannotBeNegative(Operation operation, Item item)
        {
            // Both arguments are strings here, so the string overload is called rather than this
            // one. For a null item, item?.ToString() yields null and the event is still raised.
            // This same conversion recurs in most wrappers below.
            LoanTimeCannotBeNegative(operation.ToString(), item?.ToString());
        }

        [NonEvent]
        public void BothValueAndUnitMustBeSetForLoanTime(Operation operation, Item item)
        {
            BothValueAndUnitMustBeSetForLoanTime(operation.ToString(), item?.ToString());
        }

        [NonEvent]
        public void LeadTimeCannotBeNegative(Operation operation, Item item)
        {
            LeadTimeCannotBeNegative(operation.ToString(), item?.ToString());
        }

        [NonEvent]
        public void BothValueAndUnitMustBeSetForLeadTime(Operation operation, Item item)
        {
            BothValueAndUnitMustBeSetForLeadTime(operation.ToString(), item?.ToString());
        }

        [NonEvent]
        public void RestockedQuantityCannotReduced(TransferListItem transferListItem, int? quantity)
        {
            // GetValueOrDefault turns a null quantity into 0 (null becomes 0, 7 stays 7), so the
            // payload is always an int. As a result, a missing quantity and an explicit zero are
            // logged the same way.
            RestockedQuantityCannotReduced(transferListItem?.ToString(), quantity.GetValueOrDefault());
        }

        [NonEvent]
        public void PickedQuantityCannotReduced(TransferListItem transferListItem, int? quantity)
        {
            PickedQuantityCannotReduced(transferListItem?.ToString(), quantity.GetValueOrDefault());
        }

        [NonEvent]
        public void TransferListItemQuantitesAreInvalid(Operation operation, TransferListItem transferListItem)
        {
            // With a null transferListItem, both ?. reads give null and ?? 0 replaces them. The
            // event then carries a null item text with picked 0 and restocked 0. With an item
            // whose picked quantity is 4 and restocked quantity is 2, it carries 4 and 2.
            TransferListItemQuantitesAreInvalid(operation.ToString(), transferListItem?.ToString(), transferListItem?.PickedQuantity ?? 0, transferListItem?.RestockedQuantity ?? 0);
        }

        [NonEvent]
        public void RequestedQuantityMustBeEqualToOne(Operation operation, TransferListItem transferListItem)
        {
            // RequestedQuantity falls back to 0 only when transferListItem itself is null, through
            // the ?. chain and ?? 0.
            RequestedQuantityMustBeEqualToOne(operation.ToString(), transferListItem?.ToString(), transferListItem?.RequestedQuantity ?? 0);
        }

        [NonEvent]
        public void UnsupportedLanguage(Operation operation, string cultureCode, Item item)
        {
            UnsupportedLanguage(operation.ToString(), cultureCode, item?.ToString());
        }

        [NonEvent]
        public void CannotChangeLanguageDuringTranslationUpdate(string existingCultureCode, string cultureCode, Item item)
        {
            CannotChangeLanguageDuringTranslationUpdate(existingCultureCode, cultureCode, item?.ToString());
        }

        [NonEvent]
        public void TranslationForSpecifiedLanguageAlreadyExist(string existingCultureCode, Item item)
        {
            TranslationForSpecifiedLanguageAlreadyExist(existingCultureCode, item?.ToString());
        }

        [NonEvent]
        public void OrderStepMustBeUniqueWhenSpecified(CostAllocationLevel step, string conflictingStepId, int? order)
        {
            // A null step gives a null text, and a null order is sent as 0. The conflicting step
            // is already an id string and is passed through unchanged.
            OrderStepMustBeUniqueWhenSpecified(step?.ToString(), conflictingStepId, order.GetValueOrDefault());
        }

        [NonEvent]
        public void NonExistentLevelType(Operation operation, CostAllocationLevel level)
        {
            NonExistentLevelType(operation.ToString(), level?.ToString());
        }

        [NonEvent]
        public void ConsumableItemCanBeAssignedOnlyAsNotUsed(Operation operation, Item item)
        {
            ConsumableItemCanBeAssignedOnlyAsNotUsed(operation.ToString(), item?.ToString());
        }

        [NonEvent]
        public void ItemNotificationsAreNotSupported(Item item)
        {
            ItemNotificationsAreNotSupported(item?.ToString());
        }

        [NonEvent]
        public void StockLocationAssignmentRuleDisabledForCurrentInstallationType(Operation operation, LocationAssignmentRule? rule)
        {
            // rule is a nullable value. rule?.ToString() gives null when it holds no value and
            // otherwise gives the rule's text.
            StockLocationAssignmentRuleDisabledForCurrentInstallationType(operation.ToString(), rule?.ToString());
        }

        [NonEvent]
        public void ReturnToServiceLocationIsDisabledByCurrentInstallationType(Operation operation, Return entity)
        {
            // Unlike the item wrappers, entity is dereferenced directly to read StockLocationId,
            // so callers must pass a non-null Return. The Return is logged by its location id, not
            // by its own text.
            ReturnToServiceLocationIsDisabledByCurrentInstallationType(operation.ToString(), entity.StockLocationId);
        }

        [NonEvent]
        public void EntityDisabledForCurrentInstallationType(Operation operation, IEntity entity)
        {
            EntityDisabledForCurrentInstallationType(operation.ToString(), entity?.ToString());
        }

        [NonEvent]
        public void UnsupportedPropertyValueForCurrentInstallationType(Operation operation, object value, string property, IEntity entity)
        {
            UnsupportedPropertyValueForCurrentInstallationType(operation.ToString(), value?.ToString(), property, entity?.ToString());
        }

        [NonEvent]
        public void ItemAlreadyAssignedToTheDevice(ItemDeviceAssignment itemDeviceAssignment)
        {
            // Each ?. link short-circuits on its own. A null assignment makes both parts null. A
            // null Item with a present Device still logs the device text.
            ItemAlreadyAssignedToTheDevice(itemDeviceAssignment?.Item?.ToString(), itemDeviceAssignment?.Device?.ToString());
        }

        [NonEvent]
        public void ItemAlreadyAssignedToTheLocation(ItemLocationAssignment itemLocationAssignment)
        {
            // If itemLocationAssignment is null, the whole chain including Rule.ToString()
            // short-circuits to null. Otherwise the rule is rendered as text next to the item and
            // location texts.
            ItemAlreadyAssignedToTheLocation(itemLocationAssignment?.Item?.ToString(), itemLocationAssignment?.Location?.ToString(), itemLocationAssignment?.Rule.ToString());
        }

        [NonEvent]
        public void ItemDeviceAssignmentDoesNotExist(Item item, Device device, Operation operation)
        {
            // The wrapper takes operation as its last parameter, but the string overload expects
            // it first, so the order is rearranged here. The same reordering happens in several
            // wrappers further down.
            ItemDeviceAssignmentDoesNotExist(operation.ToString(), item?.ToString(), device?.ToString());
        }

        [NonEvent]
        public void CannotChangePackageQuantityForItemsAssignedToCoilStorageDevice(Item item, StorageDevice storageDevice)
        {
            // storageDevice is called without ?., so it must be non-null, while item may be null.
            CannotChangePackageQuantityForItemsAssignedToCoilStorageDevice(item?.ToString(), storageDevice.ToString());
        }

        [NonEvent]
        public void PackageQuantityMustBeSetDuringInventoryForCoilStorageDevice(int quantity, int packageQuantity, Item item)
        {
            // The two quantities are plain ints passed unchanged. Only the item is converted to
            // text.
            PackageQuantityMustBeSetDuringInventoryForCoilStorageDevice(quantity, packageQuantity, item?.ToString());
        }

        [NonEvent]
        public void PackageQuantityMustBeRestockedForCoilStorageDevice(int quantity, int packageQuantity, Item item)
        {
            PackageQuantityMustBeRestockedForCoilStorageDevice(quantity, packageQuantity, item?.ToString());
        }

        [NonEvent]
        public void CannotMakeNonDurableItemSerialized(Operation operation, Item item)
        {
            CannotMakeNonDurableItemSerialized(operation.ToString(), item?.ToString());
        }

        [NonEvent]
        public void RequestedQuantityCannotBeLessOrEqualThanZero(Operation operation, TransferListItem transferList)
        {
            RequestedQuantityCannotBeLessOrEqualThanZero(operation.ToString(), transferList?.ToString());
        }

        [NonEvent]
        public void PickQuantityMustBeMultipleOfPackageQuantity(Pick pick, int? packageQuantity, Item item)
        {
            // packageQuantity is sent as text rather than as an int: 12 becomes "12" and null
            // becomes a null string. Unlike the GetValueOrDefault wrappers above, an unset package
            // quantity therefore stays distinct from zero.
            PickQuantityMustBeMultipleOfPackageQuantity(pick?.ToString(), packageQuantity?.ToString(), item?.ToString());
        }

        [NonEvent]
        public void PickHasBeenAlreadyRegistered(int customerId, Pick existing, string transactionId)
        {
            // customerId and transactionId pass through unchanged. Only the existing pick is
            // turned into text.
            PickHasBeenAlreadyRegistered(customerId, existing?.ToString(), transactionId);
        }

        [NonEvent]
        public void LocationQuantityMustBeMultipleOfPackageQuantity(string location, int? packageQuantity, Item item)
        {
            LocationQuantityMustBeMultipleOfPackageQuantity(location, packageQuantity?.ToString(), item?.ToString());
        }

        [NonEvent]
        public void DeviceQuantityMustBeMultipleOfPackageQuantity(DailyUseItemDeviceAssignment deviceAssignment, int? packageQuantity, Item item)
        {
            // deviceAssignment is dereferenced without ?., so it must not be null. packageQuantity
            // follows the same text conversion as the pick wrapper.
            DeviceQuantityMustBeMultipleOfPackageQuantity(deviceAssignment.ToString(), packageQuantity?.ToString(), item?.ToString());
        }

        [NonEvent]
        public void LocationMaxQuantityMustBeMultipleOfPackageQuantity(string location, int? packageQuantity, Item item)
        {
            LocationMaxQuantityMustBeMultipleOfPackageQuantity(location, packageQuantity?.ToString(), item?.ToString());
        }

        [NonEvent]
        public void PickQuantityCannotBeChangedFromDefault(Pick pick, int defaultQuantity)
        {
            // defaultQuantity stays an int, while the pick is logged by its text.
            PickQuantityCannotBeChangedFromDefault(pick?.ToString(), defaultQuantity);
        }

        [NonEvent]
        public void DefinedItemCannotBeInventarized(InventoryItemAssignment inventoryItem, Operation operation)
        {
            // The operation comes first in the forwarded call even though it is the last parameter
            // of the wrapper.
            DefinedItemCannotBeInventarized(operation.ToString(), inventoryItem?.ToString());
        }

        [NonEvent]
        public void MissingLocationAssignmentForTheInventory(InventoryItemAssignment inventoryItem, string itemLocationAssignmentId, Operation operation)
        {
            // The assignment id is placed between the operation and the inventory item text,
            // matching the order of the string overload's parameters.
            MissingLocationAssignmentForTheInventory(operation.ToString(), itemLocationAssignmentId, inventoryItem?.ToString());
        }

        [NonEvent]
        public void CannotHaveQuantityForDefinedItems(Item item, int quantity, Operation operation)
        {
            // The quantity is passed as the raw int, after the operation and the item text.
            CannotHaveQuantityForDefinedItems(operation.ToString(), item?.ToString(), quantity);
        }

        [NonEvent]
        public void CannotHaveQuantityForSerializedItems(Item item, int quantity, Operation operation)
        {
            CannotHaveQuantityForSerializedItems(operation.ToString(), item?.ToString(), quantity);
        }

        [NonEvent]
        public void CannotDeleteItemCategoryWithItemsAssigned(ItemCategory category)
        {
            CannotDeleteItemCategoryWithItemsAssigned(category?.ToString());
        }

        [NonEvent]
        public void ItemCategoryMustHaveName(ItemCategory category, Operation operation)
        {
            ItemCategoryMustHaveName(operation.ToString(), category?.ToString());
        }

        [NonEvent]
        public void StockLocationMustHaveName(StockLocation location, Operation operation)
        {
            // The location's text and its X, Y and Z are combined into one string. A null location
            // interpolates as empty, giving " X: Y: Z:", and coordinates X=1, Y=2, Z=3 give
            // "<location> X:1 Y:2 Z:3".
            StockLocationMustHaveName(operation.ToString(), $"{location} X:{location?.X} Y:{location?.Y} Z:{location?.Z}");
        }

        [NonEvent]
        public void CannotUsePricingPerTimeInCaWhenCaAreDisabled(Item item, Operation operation)
        {
            CannotUsePricingPerTimeInCaWhenCaAreDisabled(operation.ToString(), item?.ToString());
        }

        [NonEvent]
        public void ExternalDocumentsMustBeOfTypeOther(Document document)
        {
            // Each document wrapper logs only the document's text, which is null for a null
            // document.
            ExternalDocumentsMustBeOfTypeOther(document?.ToString());
        }

        [NonEvent]
        public void InternalDocumentsMustHaveStreams(Document document)
        {
            InternalDocumentsMustHaveStreams(document?.ToString());
        }

        [NonEvent]
        public void ExternalDocumentsCannotHaveStreams(Document document)
        {
            ExternalDocumentsCannotHaveStreams(document?.ToString());
        }

        [NonEvent]
        public void OnlyNameAndSfiFlagCanBeChangedDuringDocumentUpdate(Document document)
        {
            OnlyNameAndSfiFlagCanBeChangedDuringDocumentUpdate(document?.ToString());
        }

        [NonEvent]
        public void EntityAlreadyInTheRelation(IEntity entity, IEntity parentEntity, Operation operation)
        {
            // Both entities are reduced to text independently, so either one may be null.
            EntityAlreadyInTheRelation(operation.ToString(), entity?.ToString(), parentEntity?.ToString());
        }

        [NonEvent]
        public void SerialNumberIsNotUnique(string serialNumber, Item item, Operation operation)
        {
            SerialNumberIsNotUnique(operation.ToString(), serialNumber, item?.ToString());
        }

        [NonEvent]
        public void CannotHaveItemWithNegativeStandardCosts(Item item, Operation operation)
        {
            CannotHaveItemWithNegativeStandardCosts(operation.ToString(), item?.ToString());
        }

        [NonEvent]
        public void CannotFindLocationForSerializedItemInstance(SerializedItemInstance serializedItem, string locationId, Operation operation)
        {
            CannotFindLocationForSerializedItemInstance(operation.ToString(), serializedItem?.ToString(), locationId);
        }

        [NonEvent]
        public void CannotFindItemForSerializedItemInstance(SerializedItemInstance serializedItem, string itemId, Operation operation)
        {
            CannotFindItemForSerializedItemInstance(operation.ToString(), serializedItem?.ToString(), itemId);
        }

        [NonEvent]
        public void CannotCreateSerializedItemInstanceWithoutItem(SerializedItemInstance serializedItem, Operation operation)
        {
            CannotCreateSerializedItemInstanceWithoutItem(operation.ToString(), serializedItem?.ToString());
        }

        [NonEvent]
        public void InvalidSynchronizationInterval(Device device, Operation operation)
        {
            // device and its DeviceSettings are read directly, so both must be non-null. The raw
            // synchronization period and the device Name are logged instead of the device's text.
            InvalidSynchronizationInterval(operation.ToString(), device.DeviceSettings.SynchronizationPeriodInMilliseconds, device.Name);
        }
        [NonEvent]
        public void InvalidLogoutInterval(Device device, Operation operation)
        {
            // TimeForLogout.Value throws when the nullable has no value. This wrapper may
            // therefore only be called when a logout time is set on a non-null device.
            InvalidLogoutInterval(operation.ToString(), device.DeviceSettings.TimeForLogout.Value, device.Name);
        }

        [NonEvent]
        public void CannotFindParentStockForDevice(Device device, Operation operation)
        {
            // StockId is logged separately from the device text, so the missing parent can be
            // identified even if the device's text omits it.
            CannotFindParentStockForDevice(operation.ToString(), device?.StockId, device?.ToString());
        }

        [NonEvent]
        public void CannotFindItemForAssignment(ItemDeviceAssignment assignment, Operation operation)
        {
            // Only ids are sent, with the literal "Device" naming the assignment kind. This lets
            // both assignment overloads share one string overload.
            CannotFindItemForAssignment(operation.ToString(), assignment?.ItemId, "Device", assignment?.DeviceId);
        }

        [NonEvent]
        public void CannotFindItemForAssignment(ItemLocationAssignment assignment, Operation operation)
        {
            // Uses the same string overload as the device variant, marked with "StockLocation" and
            // the location id in place of the device id.
            CannotFindItemForAssignment(operation.ToString(), assignment?.ItemId, "StockLocation", assignment?.LocationId);
        }

        [NonEvent]
        public void CannotFindDeviceFromAssignment(ItemDeviceAssignment assignment, Operation operation)
        {
            // The item is logged as text but the device only by its DeviceId, because no device
            // object is read here.
            CannotFindDeviceFromAssignment(operation.ToString(), assignment?.Item?.ToString(), assignment?.DeviceId);
        }

        [NonEvent]
        public void CannotFindLocationFromAssignment(ItemLocationAssignment assignment, Operation operation)
        {
            CannotFindLocationFromAssignment(operation.ToString(), assignment?.Item?.ToString(), assignment?.LocationId);
        }

        [NonEvent]
        public void CannotFindStorageDeviceForStockLocation(StockLocation stockLocation, Operation operation)
        {
            // StorageDeviceId is logged next to the location text; a null stockLocation gives null
            // for both.
            CannotFindStorageDeviceForStockLocation(operation.ToString(), stockLocation?.StorageDeviceId, stockLocation?.ToString());
        }

        [NonEvent]
        public void CannotFindCentralStockForStock(Stock stock, Operation operation)
        {
            CannotFindCentralStockForStock(operation.ToString(), stock?.CentralId, stock?.ToString());
        }

        [NonEvent]
        public void StockCannotBeCentralForItself(Stock stock, Operation operation)
        {
            // Only the stock Id is sent, because the conflicting central id is the same stock.
            StockCannotBeCentralForItself(operation.ToString(), stock?.Id);
        }

        [NonEvent]
        public void CannotFindDeviceForStorageDevice(StorageDevice storageDevice, Operation operation)
        {
            CannotFindDeviceForStorageDevice(operation.ToString(), storageDevice?.DeviceId, storageDevice?.ToString());
        }

        [NonEvent]
        public void CannotFindDeviceForEntity(string entityId, string entityName, Operation operation)
        {
            // The entity name is placed before the id, the reverse of this wrapper's own parameter
            // order.
            CannotFindDeviceForEntity(operation.ToString(), entityName, entityId);
        }

        [NonEvent]
        public void CannotAddEntityWithNonUniqueId(IIdentifyableType entity)
        {
            // The operation is fixed to Add and is not taken from the caller. The entity text and
            // its Id are both logged.
            CannotAddEntityWithNonUniqueId(Operation.Add.ToString(), entity?.ToString(), entity?.Id);
        }

        [NonEvent]
        public void CannotModifyNonExistentEntity(IIdentifyableType entity, Operation operation)
        {
            CannotModifyNonExistentEntity(operation.ToString(), entity?.ToString(), entity?.Id);
        }

        [NonEvent]
        public void CannotModifyNonExistentEntity(string entityId, Operation operation)
        {
            // Used when only an id is known; null is passed for the entity text.
            CannotModifyNonExistentEntity(operation.ToString(), null, entityId);
        }

        [NonEvent]
        public void OnlyOnePhysicalCostAllocationLevelIsAllowed(string existingLevelId, CostAllocationLevel conflicting, Operation operation)
        {
            OnlyOnePhysicalCostAllocationLevelIsAllowed(operation.ToString(), existingLevelId, conflicting?.ToString());
        }

        [NonEvent]
        public void CannotDeleteEntityWithAssignedChildren(IEntity entity, IReadOnlyCollection<IEntity> children)
        {
            // Children are joined with ", ", so children rendered as A and B give "A, B". A null
            // collection becomes an empty string. The operation is fixed to Delete.
            CannotOperateEntityWithAssignedChilden(Operation.Delete.ToString(), entity?.ToString(), children != null ? string.Join(", ", children) : string.Empty);
        }

        [NonEvent]
        public void CannotDeleteEntityWithAssignedChildren(IEntity entity, IReadOnlyCollection<string> children)
        {
            // string.Join throws ArgumentNullException on a null sequence, so this overload
            // requires a non-null children collection.
            CannotOperateEntityWithAssignedChilden(Operation.Delete.ToString(), entity?.ToString(), string.Join(", ", children));
        }

        [NonEvent]
        public void CannotUpdateItemsOfDifferentTypes(Item item, Item originalItem)
        {
            // Both items are read directly and must be non-null. The forwarded order is name, new
            // type, original type.
            CannotUpdateItemsOfDifferentTypes(item.Name, item.Type.ToString(), originalItem.Type.ToString());
        }

        [NonEvent]
        public void CannotUpdateItemsOfDifferentSerializability(Item item, Item originalItem)
        {
            // The original item's flag is passed before the new one, the reverse of the
            // type-change wrapper above.
            CannotUpdateItemsOfDifferentSerializability(item.Name, originalItem.IsSerialized, item.IsSerialized);
        }

        [NonEvent]
        public void CannotChangeItemStatusBackTo(Item item, string status)
        {
            CannotChangeItemStatusBackTo(item?.ToString(), status);
        }

        [NonEvent]
        public void NonUniqueNamesAreDisallowed(IEntity existing, IEntity conflicting, Operation operation)
        {
            NonUniqueNamesAreDisallowed(operation.ToString(), existing?.ToString(), conflicting?.ToString());
        }

        [NonEvent]
        public void StorageDeviceWithInvalidDimension(StorageDevice storageDevice, Range dimension, Operation operation)
        {
            // A null dimension Range is logged as a null string.
            StorageDeviceWithInvalidDimension(operation.ToString(), storageDevice?.ToString(), dimension?.ToString());
        }

        [NonEvent]
        public void StorageDeviceCannotBeUpdatedDueToDifferentDeviceType(StorageDevice storageDevice, DeviceType originalDeviceType, Operation operation)
        {
            StorageDeviceCannotBeUpdatedDueToDifferentDeviceType(storageDevice.ToString(), storageDevice.DeviceType.ToString(), originalDeviceType.ToString());
        }

        [NonEvent]
        public void StorageDeviceCannotBeUpdatedDueToDifferentManufacturer(int customerId, StorageDevice storageDevice, string originalManufacturer)
        {
            // customerId and both manufacturer strings pass through unchanged; storageDevice must
            // be non-null.
            StorageDeviceCannotBeUpdatedDueToDifferentManufacturer(customerId, storageDevice.ToString(), storageDevice.Manufacturer, originalManufacturer);
        }

        [NonEvent]
        public void CommunicationPortIsMissingOnLocationControlledStorageDevice(StorageDevice sd)
        {
            // This and the following location-controlled checks identify the storage device only
            // by sd.Id, so sd must not be null.
            CommunicationPortIsMissingOnLocationControlledStorageDevice(sd.Id);
        }

        [NonEvent]
        public void SerialNoIsMissingOnLocationControlledStorageDevice(StorageDevice sd)
        {
            SerialNoIsMissingOnLocationControlledStorageDevice(sd.Id);
        }

        [NonEvent]
        public void UnsupportedCombinationForCloudDevice(StorageDevice sd)
        {
            // Device type and manufacturer are logged together with the id to show which
            // combination was refused.
            UnsupportedCombinationForCloudDevice(sd.Id, sd.DeviceType.ToString(), sd.Manufacturer);
        }

        [NonEvent]
        public void IPAddressIsMissingOnLocationControlledStorageDevice(StorageDevice sd)
        {
            IPAddressIsMissingOnLocationControlledStorageDevice(sd.Id);
        }

        [NonEvent]
        public void IPAddressIsInvalidOnLocationControlledStorageDevice(StorageDevice sd)
        {
            // The IPAddress value is sent as it was read, before the id.
            IPAddressIsInvalidOnLocationControlledStorageDevice(sd.IPAddress, sd.Id);
        }

        [NonEvent]
        public void CommunicationPortIsOutOfPermittedRangeOnLocationControlledStorageDevice(StorageDevice sd)
        {
            // CommunicationPort.Value throws when no port is set, so this may only be called when
            // a port value exists.
            CommunicationPortIsOutOfPermittedRangeOnLocationControlledStorageDevice(sd.Id, sd.CommunicationPort.Value);
        }

        [NonEvent]
        public void ManufacturerIsMissingOnLocationControlledStorageDevice(StorageDevice sd)
        {
            ManufacturerIsMissingOnLocationControlledStorageDevice(sd.Id);
        }

        [NonEvent]
        public void CannotModifyEntityIdDuringUpdate(IIdentifyableType entity)
        {
            // The operation is fixed to Update, because the id check applies only to updates.
            CannotModifyEntityIdDuringUpdate(Operation.Update.ToString(), entity?.ToString());
        }

        [NonEvent]
        public void CannotProcessNullEntity(Operation operation)
        {
            // No entity exists to describe, so only the operation text is sent.
            CannotProcessNullEntity(operation.ToString());
        }

        [NonEvent]
        public void InvalidEntityId(IIdentifyableType entity)
        {
            // A null entity yields a null id in the event.
            InvalidEntityId(entity?.Id);
        }

        [NonEvent]
        public void CannotFindInventory(string inventoryId, string userName, Operation operation)
        {
            // The operation is placed first, followed by the inventory id and the user name in the
            // order given.
            CannotFindInventory(operation.ToString(), inventoryId, userName);
        }
    }
}
