/*
 * Turns domain objects such as items, devices, storage devices, documents, assembly relations and
 * support contacts into the strings and numbers that StockEventSource reports, then passes them to
 * the overload of the same name. Every method here is marked [NonEvent], so EventSource does not
 * treat it as an event of its own. Each method only flattens its arguments and forwards them. No
 * state is kept or shared between these methods, and they can be called in any order. Null
 * handling differs by method. Some turn a null object into a null string, the support-contact ones
 * fall back to customer id 0, and the rest read members directly, so their arguments must not be
 * null.
 */
using Newtonsoft.Json;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using TorvaNia.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Crosscutting
{
    public partial class StockEventSource : EventSource, IEventSource, IFailureEventSource, ISignalrEventSource
    {
        /// <summary>
        /// Reports the document text together with its file extension. Path.GetExtension takes the
        /// extension from document.Path including the leading dot, so "scan.tiff" gives ".tiff",
        /// and a path without an extension gives an empty string.
        /// </summary>
        [NonEvent]
        public void InvalidDocumentExtension(Operation operation, Document document)
        {
            InvalidDocumentExtension(operation.ToString(), document.ToString(), Path.GetExtension(document.Path));
        }

        /// <summary>
        /// The wrapper takes the stock first, but the forwarded call puts the operation text first.
        /// Several wrappers below also reorder their parameters so that the operation comes first
        /// in the forwarded call.
        /// </summary>
        [NonEvent]
        public void SatelliteStockHasCentralAsItself(Stock stock, Operation operation)
        {
            SatelliteStockHasCentralAsItself(operation.ToString(), stock.ToString());
        }

        /// <summary>
        /// Forwards only the operation and item texts; item is dereferenced directly, so it must
        /// not be null.
        /// </summary>
        [NonEvent]
        public void MissingItemUOM(Operation operation, Item item)
        {
            MissingItemUOM(operation.ToString(), item.ToString());
        }

        /// <summary>
        /// Sends both unit names and both ratios so the logged values show which pair did not
        /// match. A ratio that is unset is sent as 0 through GetValueOrDefault. Units and both unit
        /// values must be present, since ToString is called on them without a check.
        /// </summary>
        [NonEvent]
        public void IncorrectUOMRatio(Operation operation, Item item)
        {
            IncorrectUOMRatio(operation.ToString(), item.Units.DispenseUnit.ToString(), item.Units.PurchaseUnit.ToString(), item.Units.DispenseUnitRatio.GetValueOrDefault(), item.Units.PurchaseUnitRatio.GetValueOrDefault(), item.ToString());
        }

        /// <summary>
        /// Carries the same unit values as IncorrectUOMRatio, with the same rule that unset ratios
        /// become 0, but forwards to a different overload so the two failures stay apart.
        /// </summary>
        [NonEvent]
        public void IncorrectPurchaseQuantityForRatio(Operation operation, Item item)
        {
            IncorrectPurchaseQuantityForRatio(operation.ToString(), item.Units.DispenseUnit.ToString(), item.Units.PurchaseUnit.ToString(), item.Units.DispenseUnitRatio.GetValueOrDefault(), item.Units.PurchaseUnitRatio.GetValueOrDefault(), item.ToString());
        }

        /// <summary>
        /// The operation is fixed to Delete rather than passed in. The open order identifiers are
        /// joined with a comma and a space, so ["A1", "B2"] becomes "A1, B2". An empty list gives
        /// an empty string, and a null device gives a null id.
        /// </summary>
        [NonEvent]
        public void CannotDeleteDeviceWithOrderOpened(Device device, IList<string> orders)
        {
            CannotDeleteDeviceWithOrderOpened(Operation.Delete.ToString(), device?.Id, string.Join(", ", orders));
        }

        /// <summary>
        /// Only the device id of the assignment is forwarded, not the item it belongs to.
        /// </summary>
        [NonEvent]
        public void CannotOrderToSatelliteForNonSatelliteDevices(Operation operation, ItemDeviceAssignment deviceAssignment)
        {
            CannotOrderToSatelliteForNonSatelliteDevices(operation.ToString(), deviceAssignment.DeviceId);
        }

        /// <summary>
        /// The item name is forwarded as given, and the assignment rule is sent as its text.
        /// </summary>
        [NonEvent]
        public void InvalidAssignmentRuleForConsumableItems(Operation operation, string itemName, LocationAssignmentRule assignmentRule)
        {
            InvalidAssignmentRuleForConsumableItems(operation.ToString(), itemName, assignmentRule.ToString());
        }

        /// <summary>
        /// A null contact gives customer id 0, and Newtonsoft serializes null as the text "null".
        /// Both the contact and the whole email settings object are written out as JSON, so the
        /// logged entry shows the values the check saw.
        /// </summary>
        [NonEvent]
        public void SupportEmailIsInvalidForRequiredBrand(SupportContact data, EmailSettings settings)
        {
            SupportEmailIsInvalidForRequiredBrand(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data), JsonConvert.SerializeObject(settings));
        }

        /// <summary>
        /// Same pattern as SupportEmailIsInvalidForRequiredBrand but without the settings: the
        /// customer id falls back to 0 and the contact is sent as JSON.
        /// </summary>
        [NonEvent]
        public void ContactEmailIsInvalid(SupportContact data)
        {
            ContactEmailIsInvalid(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// Builds an anonymous object so only the sender, recipients, subject, body and a summary
        /// of each attachment are serialized. For attachments the stream itself is left out and
        /// only its Length is kept as FileSize, together with the file name and media type. If
        /// email is null, every field, Attachments included, is serialized as null. The exception
        /// is sent through ToString, which includes its type, message and stack trace.
        /// </summary>
        [NonEvent]
        public void SupportEmailSendingFailed(int customerId, Email email, Exception exception)
        {
            SupportEmailSendingFailed(customerId, JsonConvert.SerializeObject(new
            {
                email?.From,
                email?.To,
                email?.Subject,
                email?.Body,
                Attachments = email?.Attachments?.Select(x => new { x?.FileName, FileSize = x.Stream?.Length, ContentType = x?.Type?.MediaType })
            }), exception.ToString());
        }

        /// <summary>
        /// Sends the opening address separately from the storage device text so the clashing value
        /// can be read directly.
        /// </summary>
        [NonEvent]
        public void OpeningAddressMustBeUniqueWithinDevice(Operation operation, StorageDevice storageDevice)
        {
            OpeningAddressMustBeUniqueWithinDevice(operation.ToString(), storageDevice.OpeningAddress, storageDevice.ToString());
        }

        /// <summary>
        /// Takes no operation parameter; only the IP address and the storage device text are
        /// forwarded.
        /// </summary>
        [NonEvent]
        public void IPAddressMustBeUniqueWithinDevice(StorageDevice storageDevice)
        {
            IPAddressMustBeUniqueWithinDevice(storageDevice.IPAddress, storageDevice.ToString());
        }

        /// <summary>
        /// The SMTP and brand checks here reuse the support-contact pattern: customer id 0 for a
        /// null contact, with contact and settings serialized to JSON.
        /// </summary>
        [NonEvent]
        public void SmtpServerIsNotSpecified(SupportContact data, EmailSettings settings)
        {
            SmtpServerIsNotSpecified(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data), JsonConvert.SerializeObject(settings));
        }

        [NonEvent]
        public void SupportEmailIsNotAvailableForRequiredBrand(SupportContact data, EmailSettings settings)
        {
            SupportEmailIsNotAvailableForRequiredBrand(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data), JsonConvert.SerializeObject(settings));
        }

        /// <summary>
        /// This and the support-contact wrappers after it take only the contact, so nothing from
        /// the email settings is forwarded.
        /// </summary>
        [NonEvent]
        public void CannotSendImageInSupportEmailNotProvider(SupportContact data)
        {
            CannotSendImageInSupportEmailNotProvider(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data));
        }

        [NonEvent]
        public void CannotCollectLogsForSupportEmailInCloud(SupportContact data)
        {
            CannotCollectLogsForSupportEmailInCloud(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data));
        }

        [NonEvent]
        public void DeviceIdMustBeProviderForSendingSupportEmailOnPremise(SupportContact data)
        {
            DeviceIdMustBeProviderForSendingSupportEmailOnPremise(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data));
        }

        [NonEvent]
        public void MissingDeviceForSendingSupportEmail(SupportContact data)
        {
            MissingDeviceForSendingSupportEmail(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data));
        }

        [NonEvent]
        public void MissingSecurityForSendingSupportEmail(SupportContact data)
        {
            MissingSecurityForSendingSupportEmail(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data));
        }

        [NonEvent]
        public void MissingMandatoryFieldForSendingSupportEmail(SupportContact data)
        {
            MissingMandatoryFieldForSendingSupportEmail(data?.CustomerId ?? 0, JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// Forwards the assembly id, the assembly item id and the quantity as separate values
        /// instead of a single text for the relation.
        /// </summary>
        [NonEvent]
        public void InvalidAssemblyQuantity(Operation operation, AssemblyItemRelation relation)
        {
            InvalidAssemblyQuantity(operation.ToString(), relation.AssemblyId, relation.AssemblyItemId, relation.Quantity);
        }

        /// <summary>
        /// assemblyIDs is forwarded unchanged, so the caller decides how the identifiers are
        /// joined. A null item becomes a null string.
        /// </summary>
        [NonEvent]
        public void CannotDeleteWhenItemIsAssemblyItem(Operation operation, Item item, string assemblyIDs)
        {
            CannotDeleteWhenItemIsAssemblyItem(operation.ToString(), item != null ? item.ToString() : null, assemblyIDs);
        }

        /// <summary>
        /// Sends the item id, its type text and the IsAssembly flag so the logged values show which
        /// combination was rejected.
        /// </summary>
        [NonEvent]
        public void InvalidAssemblyItemType(Operation operation, Item item)
        {
            InvalidAssemblyItemType(operation.ToString(), item.Id, item.Type.ToString(), item.IsAssembly);
        }

        [NonEvent]
        public void ItemIsNotAssembly(Operation operation, Item item)
        {
            ItemIsNotAssembly(operation.ToString(), item.ToString());
        }

        /// <summary>
        /// Position and assembly id are sent so the duplicate position can be found within its
        /// assembly.
        /// </summary>
        [NonEvent]
        public void HasNonUniqueAssemblyItemPosition(Operation operation, AssemblyItemRelation relation)
        {
            HasNonUniqueAssemblyItemPosition(operation.ToString(), relation.Position, relation.AssemblyId);
        }

        /// <summary>
        /// The assembly id and assembly item id together form the pair that was found more than
        /// once.
        /// </summary>
        [NonEvent]
        public void HasNonUniqueAssemblyCombination(Operation operation, AssemblyItemRelation relation)
        {
            HasNonUniqueAssemblyCombination(operation.ToString(), relation.AssemblyId, relation.AssemblyItemId);
        }

        [NonEvent]
        public void CannotHaveConsumableAssemblyItem(Operation operation, Item item)
        {
            CannotHaveConsumableAssemblyItem(operation.ToString(), item.ToString());
        }

        /// <summary>
        /// The vendor id is a separate parameter, so it is reported as passed, independent of any
        /// vendor stored on the item.
        /// </summary>
        [NonEvent]
        public void ServiceVendorIsNotInternal(Operation operation, string vendorId, Item item)
        {
            ServiceVendorIsNotInternal(operation.ToString(), vendorId, item.ToString());
        }

        [NonEvent]
        public void CannotAssignSerializedItemOnLocation(Operation operation, Item item, StorageDevice storageDevice)
        {
            CannotAssignSerializedItemOnLocation(operation.ToString(), item.ToString(), storageDevice.ToString());
        }

        /// <summary>
        /// Parameters are taken as (item, operation) but forwarded as (operation, item).
        /// </summary>
        [NonEvent]
        public void PurchasePackageQuantityMustBeHigherThanZero(Item item, Operation operation)
        {
            PurchasePackageQuantityMustBeHigherThanZero(operation.ToString(), item.ToString());
        }

        [NonEvent]
        public void CannotDeleteMasterStorageDeviceWhenExtensionExists(StorageDevice storageDevice, Operation operation)
        {
            CannotDeleteMasterStorageDeviceWhenExtensionExists(operation.ToString(), storageDevice.Id);
        }

        /// <summary>
        /// An unset BoxNumber is sent as 0, so a device without a box number and one with box
        /// number 0 produce the same value.
        /// </summary>
        [NonEvent]
        public void IncorrectExtensionIdForStorageDevice(StorageDevice storageDevice, Operation operation)
        {
            IncorrectExtensionIdForStorageDevice(operation.ToString(), storageDevice.Id, storageDevice.BoxNumber.HasValue ? storageDevice.BoxNumber.Value : 0);
        }

        /// <summary>
        /// Reads BoxNumber.Value directly, so BoxNumber must be set when this is called. An unset
        /// value raises InvalidOperationException before anything is forwarded.
        /// </summary>
        [NonEvent]
        public void MultipleStorageDevicesWithSameExtensionID(StorageDevice storageDevice, Operation operation)
        {
            MultipleStorageDevicesWithSameExtensionID(operation.ToString(), storageDevice.Id, storageDevice.BoxNumber.Value);
        }

        /// <summary>
        /// Only the device id is forwarded; device is dereferenced without a check.
        /// </summary>
        [NonEvent]
        public void MasterCabinetIsMissing(Device device, Operation operation)
        {
            MasterCabinetIsMissing(operation.ToString(), device.Id);
        }

        [NonEvent]
        public void MoreMastersNotAllowedForStorageDevice(Device device, Operation operation)
        {
            MoreMastersNotAllowedForStorageDevice(operation.ToString(), device.Id);
        }

        /// <summary>
        /// Only the device text is forwarded, or null if no device is given; no operation is taken.
        /// </summary>
        [NonEvent]
        public void DeviceTypeCannotBeChanged(Device device)
        {
            DeviceTypeCannotBeChanged(device != null ? device.ToString() : null);
        }

        [NonEvent]
        public void AlternativeItemNotFound(Operation operation, string alternativeItemId, Item item)
        {
            AlternativeItemNotFound(operation.ToString(), alternativeItemId, item != null ? item.ToString() : null);
        }

        /// <summary>
        /// Takes the stock as a string and forwards vendor and stock as given, with the operation
        /// moved to the front.
        /// </summary>
        [NonEvent]
        public void DeviceNotSetForServiceList(string vendorId, string stock, Operation operation)
        {
            DeviceNotSetForServiceList(operation.ToString(), vendorId, stock);
        }

        /// <summary>
        /// From here to ItemStatusNotDefined, each item check follows one shape: the operation text
        /// first, then the item text, or null when no item is given.
        /// </summary>
        [NonEvent]
        public void TimeSpecificationMustBeDefinedForDurableItemAndTimePerCostAllocation(Item item, Operation operation)
        {
            TimeSpecificationMustBeDefinedForDurableItemAndTimePerCostAllocation(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void CostMustBeDefinedForDurableItem(Item item, Operation operation)
        {
            CostMustBeDefinedForDurableItem(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void UsageCostMustBeDefinedForDurableItem(Item item, Operation operation)
        {
            UsageCostMustBeDefinedForDurableItem(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void ConsumableUsageCostMustBeSetToHunderdPercentOfStandardPrice(Item item, Operation operation)
        {
            ConsumableUsageCostMustBeSetToHunderdPercentOfStandardPrice(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void ServicePriceIsNotDefinedForServiceableItem(Item item, Operation operation)
        {
            ServicePriceIsNotDefinedForServiceableItem(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void ServiceOrderCodeIsNotDefinedForServiceableItem(Item item, Operation operation)
        {
            ServiceOrderCodeIsNotDefinedForServiceableItem(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void ServiceVendorIsNotDefinedForServiceableItem(Item item, Operation operation)
        {
            ServiceVendorIsNotDefinedForServiceableItem(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void ItemOrderCodeIsNotDefined(Item item, Operation operation)
        {
            ItemOrderCodeIsNotDefined(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void PurchasePackageQuantityIsNotDefined(Item item, Operation operation)
        {
            PurchasePackageQuantityIsNotDefined(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void VendorIsNotDefined(Item item, Operation operation)
        {
            VendorIsNotDefined(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void ItemTypeNotDefined(Item item, Operation operation)
        {
            ItemTypeNotDefined(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void ItemStatusNotDefined(Item item, Operation operation)
        {
            ItemStatusNotDefined(operation.ToString(), item != null ? item.ToString() : null);
        }

        /// <summary>
        /// Besides the item text, the ExternalId is sent on its own, or null if the item is null,
        /// so the duplicate value is visible.
        /// </summary>
        [NonEvent]
        public void ExternalIdIsNotUnique(Item item, Operation operation)
        {
            ExternalIdIsNotUnique(operation.ToString(), item != null ? item.ToString() : null, item?.ExternalId);
        }

        /// <summary>
        /// Accepts any Entity, so it serves entities other than items. A null entity becomes a null
        /// string.
        /// </summary>
        [NonEvent]
        public void NameNotDefinedForEntity(Entity entity, Operation operation)
        {
            NameNotDefinedForEntity(operation.ToString(), entity != null ? entity.ToString() : null);
        }

        [NonEvent]
        public void ExternalIdNotDefinedForItem(Item item, Operation operation)
        {
            ExternalIdNotDefinedForItem(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void ExternalIdNotDefinedForEntity(Entity entity, Operation operation)
        {
            ExternalIdNotDefinedForEntity(operation.ToString(), entity != null ? entity.ToString() : null);
        }

        /// <summary>
        /// The price checks take (operation, item), the reverse of the item checks above, yet
        /// forward in the same order.
        /// </summary>
        [NonEvent]
        public void PricePerPieceMustBeDefined(Operation operation, Item item)
        {
            PricePerPieceMustBeDefined(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void PricePerPieceCannotBeNegativeNumber(Operation operation, Item item)
        {
            PricePerPieceCannotBeNegativeNumber(operation.ToString(), item != null ? item.ToString() : null);
        }

        /// <summary>
        /// Unlike its neighbours, this one takes the customer id and forwards it first, ahead of
        /// the operation text.
        /// </summary>
        [NonEvent]
        public void GrossPricePerPieceCannotBeNegativeNumber(int customerId, Operation operation, Item item)
        {
            GrossPricePerPieceCannotBeNegativeNumber(customerId, operation.ToString(), item != null ? item.ToString() : null);
        }

        /// <summary>
        /// Vendor and device ids are forwarded in the order vendor, then device, after the
        /// operation text.
        /// </summary>
        [NonEvent]
        public void CannotHaveMoreServiceListForSameDeviceAndVendor(string vendorId, string deviceId, Operation operation)
        {
            CannotHaveMoreServiceListForSameDeviceAndVendor(operation.ToString(), vendorId, deviceId);
        }

        /// <summary>
        /// The stock location is forwarded as the string given, with no lookup.
        /// </summary>
        [NonEvent]
        public void CannotAddAssignmentOnDisabledLocation(Operation operation, string stockLocation)
        {
            CannotAddAssignmentOnDisabledLocation(operation.ToString(), stockLocation);
        }

        /// <summary>
        /// The document wrappers here pass the operation text and the document text, or null when
        /// no document is given.
        /// </summary>
        [NonEvent]
        public void DocumentCannotBeUpdatedWhenTheStreamIsNotAvailabe(Document document, Operation operation)
        {
            DocumentCannotBeUpdatedWhenTheStreamIsNotAvailabe(operation.ToString(), document != null ? document.ToString() : null);
        }

        [NonEvent]
        public void DocumentCannotBeSavedAsImageBecauseConversionToImageFailed(Document document, Operation operation)
        {
            DocumentCannotBeSavedAsImageBecauseConversionToImageFailed(operation.ToString(), document != null ? document.ToString() : null);
        }

        [NonEvent]
        public void CloudDevicesSupportOnlyUserNameAndPasswordLoginMethod(Device device, Operation operation)
        {
            CloudDevicesSupportOnlyUserNameAndPasswordLoginMethod(operation.ToString(), device != null ? device.ToString() : null);
        }

        /// <summary>
        /// The missing vendor id is replaced by the text "(null)" when the item, its
        /// ServiceCalibration or the id itself is null, so some text is always sent for it.
        /// </summary>
        [NonEvent]
        public void CannotProcessItemWithNonExistentServiceVendor(Item item, Operation operation)
        {
            CannotProcessItemWithNonExistentServiceVendor(operation.ToString(), item != null ? item.ToString() : null, item?.ServiceCalibration?.ServiceVendorId ?? "(null)");
        }

        /// <summary>
        /// Unlike the vendor and service vendor wrappers, a missing manufacturer id is forwarded as
        /// null, not as "(null)".
        /// </summary>
        [NonEvent]
        public void CannotProcessItemWithNonExistentManufacturer(Item item, Operation operation)
        {
            CannotProcessItemWithNonExistentManufacturer(operation.ToString(), item != null ? item.ToString() : null, item?.ManufacturerItem?.ManufacturerId);
        }

        /// <summary>
        /// As with the service vendor, "(null)" stands in when the item, its VendorItem or the
        /// vendor id is null.
        /// </summary>
        [NonEvent]
        public void CannotProcessItemWithNonExistentVendor(Item item, Operation operation)
        {
            CannotProcessItemWithNonExistentVendor(operation.ToString(), item != null ? item.ToString() : null, item?.VendorItem?.VendorId ?? "(null)");
        }

        /// <summary>
        /// The forwarded order is operation, entity name, device, storage device, which differs
        /// from the parameter order. Device and storage device each become null when absent.
        /// </summary>
        [NonEvent]
        public void CannotPerformChangesOnReleasedStorageDeviceWithinNotLockedDevice(Device device, StorageDevice storageDevice, string entityName, Operation operation)
        {
            CannotPerformChangesOnReleasedStorageDeviceWithinNotLockedDevice(operation.ToString(), entityName, device != null ? device.ToString() : null, storageDevice != null ? storageDevice.ToString() : null);
        }

        [NonEvent]
        public void ReleasedStorageDeviceStatusCannotBeChanged(StorageDevice storageDevice)
        {
            ReleasedStorageDeviceStatusCannotBeChanged(storageDevice != null ? storageDevice.ToString() : null);
        }

        /// <summary>
        /// Sends the storage device status text next to the device text, both null when no storage
        /// device is given, so the rejected starting status is visible.
        /// </summary>
        [NonEvent]
        public void StorageDeviceMustBeCreatedInNewStatus(StorageDevice storageDevice)
        {
            StorageDeviceMustBeCreatedInNewStatus(storageDevice != null ? storageDevice.ToString() : null, storageDevice != null ? storageDevice.Status.ToString() : null);
        }

        [NonEvent]
        public void ExternalDocumentCannotBeImportedWithStream(Document document, Operation operation)
        {
            ExternalDocumentCannotBeImportedWithStream(operation.ToString(), document != null ? document.ToString() : null);
        }

        [NonEvent]
        public void InternalDocumentCannotBeImportedWithoutStream(Document document, Operation operation)
        {
            InternalDocumentCannotBeImportedWithoutStream(operation.ToString(), document != null ? document.ToString() : null);
        }

        /// <summary>
        /// Serial numbers are joined with a bare comma, so ["S1", "S2"] becomes "S1,S2", and an
        /// empty sequence gives an empty string. item is already a string, so the null check just
        /// passes it through.
        /// </summary>
        [NonEvent]
        public void SerialNumberIsInvalidForItem(IEnumerable<string> serialNumbers, string item, Operation operation)
        {
            SerialNumberIsInvalidForItem(operation.ToString(), string.Join(",", serialNumbers), item != null ? item.ToString() : null);
        }

        /// <summary>
        /// No operation is taken; the item and storage device texts are forwarded, each null when
        /// absent.
        /// </summary>
        [NonEvent]
        public void InventoryOnApCannotBePerformedForNonOpenStorageDevice(Item item, StorageDevice storageDevice)
        {
            InventoryOnApCannotBePerformedForNonOpenStorageDevice(item != null ? item.ToString() : null, storageDevice != null ? storageDevice.ToString() : null);
        }

        /// <summary>
        /// Only the central stock text is sent, or null when no stock is given.
        /// </summary>
        [NonEvent]
        public void UnableToChangeCentralStockTypeWhenSatelliteStocksAreConnected(Stock centralStock)
        {
            UnableToChangeCentralStockTypeWhenSatelliteStocksAreConnected(centralStock != null ? centralStock.ToString() : null);
        }

        [NonEvent]
        public void CannotRemoveItemLocationAssignmentWhenInInventory(ItemLocationAssignment itemLocationAssignment)
        {
            CannotRemoveItemLocationAssignmentWhenInInventory(itemLocationAssignment != null ? itemLocationAssignment.ToString() : null);
        }

        /// <summary>
        /// Both assignments are forwarded, device assignment first, each as null when absent.
        /// </summary>
        [NonEvent]
        public void CannotRemoveItemDeviceAssignment(ItemDeviceAssignment itemDeviceAssignment, ItemLocationAssignment itemLocationAssignment)
        {
            CannotRemoveItemDeviceAssignment(itemDeviceAssignment != null ? itemDeviceAssignment.ToString() : null, itemLocationAssignment != null ? itemLocationAssignment.ToString() : null);
        }

        /// <summary>
        /// capability is turned into text without a null check, while the storage device and entity
        /// become null when absent.
        /// </summary>
        [NonEvent]
        public void MissingCapabilityToPerformAction(Operation operation, StorageDeviceCapability capability, StorageDevice storageDevice, IEntity entity)
        {
            MissingCapabilityToPerformAction(operation.ToString(), capability.ToString(), storageDevice != null ? storageDevice.ToString() : null, entity != null ? entity.ToString() : null);
        }

        [NonEvent]
        public void LDCModuleIsNotSupportedForDevice(Operation operation, StorageDevice storageDevice, IEntity entity)
        {
            LDCModuleIsNotSupportedForDevice(operation.ToString(), storageDevice != null ? storageDevice.ToString() : null, entity != null ? entity.ToString() : null);
        }

        /// <summary>
        /// The cost allocation level type wrappers take no operation. The type and, in the next
        /// method, the level are forwarded as text or null.
        /// </summary>
        [NonEvent]
        public void StepTypeCannotBeRemovedWhenFixed(CostAllocationLevelType stepType)
        {
            StepTypeCannotBeRemovedWhenFixed(stepType != null ? stepType.ToString() : null);
        }

        [NonEvent]
        public void StepTypeCannotBeRemovedWhenAssignedToStep(CostAllocationLevelType stepType, CostAllocationLevel step)
        {
            StepTypeCannotBeRemovedWhenAssignedToStep(stepType != null ? stepType.ToString() : null, step != null ? step.ToString() : null);
        }

        /// <summary>
        /// The two scrap period checks share the shape of the item checks: the operation text, then
        /// the item text or null.
        /// </summary>
        [NonEvent]
        public void ScrapPeriodCannotBeNegative(Operation operation, Item item)
        {
            ScrapPeriodCannotBeNegative(operation.ToString(), item != null ? item.ToString() : null);
        }

        [NonEvent]
        public void BothValueAndUnitMustBeSetForScrapPeriod(Operation operation, Item item)
        {
            BothValueAndUnitMustBeSetForScrapPeriod(operation.ToString(), item != null ? item.ToString() : null);
        }
    }
}
