/*
 * Extension helpers for daily-use stock operations: they match an operation entity against
 * serialized item instances, build a key from cost allocation steps, fill DailyUseEvent instances
 * from an entity plus device, item, location, vendor and settings data, copy ordered cost
 * allocation steps onto numbered event properties, and split a serialized operation into one-piece
 * clones. The FillEvent overloads chain: the item-action variant calls the assignment-based
 * overload, which calls the core overload and then overrides consignment. Each later step
 * overwrites fields set by an earlier one, so the call order decides the final values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using Device = Eldatix.TorvaNia.Stock.Device;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions {
    public static class DailyUseOperationExtensions {
        /// <summary>
        /// Matches only when the item id, stock location id and serial number of the view all equal
        /// those of the entity.
        /// </summary>
        public static bool FilterSerializedItemInstance<TEntity>(
            this TEntity entity,
            SerializedItemInstanceView view)
            where TEntity : DailyUseOperationEntity {
            return view.ItemId == entity.ItemId &&
                view.StockLocationId == entity.StockLocationId &&
                view.SerialNumber == entity.SerialNumber;
        }

        /// <summary>
        /// Matches instances that have no stock location at all, whatever location the entity
        /// carries, as long as item id and serial number agree.
        /// </summary>
        public static bool FilterSerializedItemInstanceWithoutStockLocation<TEntity>(
            this TEntity entity,
            SerializedItemInstanceView view)
            where TEntity : DailyUseOperationEntity {
            return view.ItemId == entity.ItemId &&
                view.StockLocationId == null &&
                view.SerialNumber == entity.SerialNumber;
        }

        /// <summary>
        /// Builds the key by ordering steps by Order and concatenating LevelId, DefinitionId and
        /// Value with no separator; a null collection gives an empty string. Example: steps (Order
        /// 2, L2, D2, "b") and (Order 1, L1, D1, "a") give "L1D1aL2D2b".
        /// </summary>
        public static string GetKey<T>(this ICollection<T> costAllocations)
            where T : CostAllocationStructureStep {
            return (costAllocations ?? new T[0]).OrderBy(step => step.Order).Aggregate("", (done, item) => done + item.LevelId + item.DefinitionId + item.Value);
        }

        /// <summary>
        /// Fills all common fields first, then adds the order data of an item action: order id from
        /// the action list, acquisition type and reference.
        /// </summary>
        public static TEvent FillEventFromItemActionEntity<TEvent, TEntity>(
            this TEvent instance,
            TEntity entity,
            EventType type,
            ItemDeviceAssignmentView itemDeviceAssignment,
            ItemLocationAssignmentView locationAssignmentView,
            VendorSettings vendorSettings,
            VendorSettings purchaseVendorSettings,
            SettingsView settings,
            IReadOnlyDictionary<string, CustomFieldView> customFields, ICollection<CustomFieldValueView> itemSfiCustomFieldValues)
            where TEvent : DailyUseEvent
            where TEntity : ItemActionOperation {
            instance = FillEvent(instance, entity, type, itemDeviceAssignment, locationAssignmentView, vendorSettings, purchaseVendorSettings, settings, customFields, itemSfiCustomFieldValues);

            // Keeps the vendor order code set by FillEvent when the entity has no order code of
            // its own.
            instance.OrderCode = entity.OrderCode ?? instance.OrderCode;
            instance.AcquisitionType = entity.Type;
            instance.OrderId = entity.ItemActionListId;
            instance.OrderReference = entity.Reference;
            return instance;
        }

        public static TEvent FillEvent<TEvent, TEntity>(
            this TEvent instance,
            TEntity entity,
            EventType type,
            ItemDeviceAssignmentView itemDeviceAssignment,
            ItemLocationAssignmentView locationAssignmentView,
            VendorSettings vendorSettings,
            VendorSettings purchaseVendorSettings,
            SettingsView settings,
            IReadOnlyDictionary<string, CustomFieldView> customFields, ICollection<CustomFieldValueView> itemSfiCustomFieldValues)
            where TEvent : DailyUseEvent
            where TEntity : DailyUseOperationEntity {
            // Unpacks device and item from the assignment view, so itemDeviceAssignment must not
            // be null.
            var result = instance.FillEvent(
                entity,
                type,
                itemDeviceAssignment.Device,
                itemDeviceAssignment.Item,
                customFields,
                itemSfiCustomFieldValues,
                locationAssignmentView,
                vendorSettings,
                purchaseVendorSettings,
                settings);

            // The core overload always sets IsConsignment to false; this assignment must come
            // after that call to carry the assignment's real value.
            result.IsConsignment = itemDeviceAssignment.IsConsignment;

            return result;
        }

        /// <summary>
        /// Core filler that sets identity, user, stock and device, item master data, vendor,
        /// manufacturer, category, location, quantity and timestamp; device.Stock and item must be
        /// loaded because they are dereferenced without checks.
        /// </summary>
        public static TEvent FillEvent<TEvent, TEntity>(
            this TEvent instance,
            TEntity entity,
            EventType type,
            Device device,
            Item item,
            IReadOnlyDictionary<string, CustomFieldView> customFields, ICollection<CustomFieldValueView> itemSfiCustomFieldValues,
            ItemLocationAssignmentView locationAssignmentView,
            VendorSettings vendorSettings,
            VendorSettings purchaseVendorSettings,
            SettingsView settings)
            where TEvent : DailyUseEvent
            where TEntity : DailyUseOperationEntity {
            // Supplied SFI custom field values win; when they are null or empty, the item's own
            // custom field values are converted to views and used instead.
            var itemCustomFieldValues = (itemSfiCustomFieldValues == null || !itemSfiCustomFieldValues.Any()) ? item.CustomFieldValues.ToViews() : itemSfiCustomFieldValues;
            
            // User name and group come from the entity when set, otherwise from the current thread
            // principal; the full name is always read from the principal.
            instance.Username = entity.UserName ?? Thread.CurrentPrincipal.GetUserName();
            instance.UserGroupName = entity.UserGroupName ?? Thread.CurrentPrincipal.GetRole();
            instance.UserFullName = Thread.CurrentPrincipal.GetUserFullName();
            // A new Guid is generated on every call, so refilling the same instance gives it a new
            // id.
            instance.Id = Guid.NewGuid().ToString();
            
            instance.Type = type;
            instance.CustomerId = entity.CustomerId ?? Thread.CurrentPrincipal.GetCustomerId();
            instance.CreatedByEnvironment = Configuration.Settings.EnvironmentVariablesPrefix;
            
            instance.StockId = device.StockId;
            instance.StockName = device.Stock.Name;

            instance.DeviceId = entity.DeviceId;
            instance.DeviceName = device.Name;

            instance.ItemId = entity.ItemId;
            instance.ItemExternalId = item.ExternalId;
            instance.ItemTranslations = item.Translations.GetTranslationUnits();
            instance.ItemName = item.Name;
            instance.ItemType = (int)item.Type;
            instance.ItemTypeText = item.Type.ToString();
            instance.ItemOwnClassification = item.Classification.ToString();
            instance.OrderCode = item.VendorItem?.OrderCode;
            instance.ExtraFields = itemCustomFieldValues.ToDictionary(customFields);
            instance.FillLegacyCustomFields(itemCustomFieldValues, customFields);
            // An item without a package quantity is reported as one piece per package.
            instance.PackageQuantity = item.PackageQuantity ?? 1;
            instance.GLAccount = item.GLAccount;
            instance.LeadTimeInDays = item.VendorItem?.LeadTime.CalculateNumberOfDays();
            instance.ServiceLeadTimeInDays = item.ServiceCalibration?.LeadTime.CalculateNumberOfDays();
            instance.MinQuantityForService = item.ServiceCalibration?.MinQuantityForService;
            instance.PurchasePackageQuantity = item.VendorItem?.PurchasePackageQuantity;
            instance.PurchasePricePerPiece2 = item.VendorItem?.PricePerPiece;
            instance.PurchaseGrossPricePerPiece2 = item.VendorItem?.GrossPricePerPiece;
            instance.PurchaseUnitOfMeasure2 = item.Units?.PurchaseUnit?.ToString();
            // Purchase currency and its position fall back to the global settings when the
            // purchase vendor settings or their values are null; settings is dereferenced only in
            // that case.
            instance.PurchaseCurrency2 = purchaseVendorSettings?.Currency ?? settings.Currency;
            instance.PurchaseCurrencyPosition2 = purchaseVendorSettings?.CurrencyPosition?.ToString() ?? settings.CurrencyPosition;
            // Each vendor field falls back on its own: vendorSettings first, then the item's
            // vendor item, so the three values can come from different sources.
            instance.VendorId = vendorSettings?.Id ?? item.VendorItem?.VendorId;
            instance.VendorBusinessId = vendorSettings?.VendorId ?? item.VendorItem?.VendorExternalId;
            instance.VendorName = vendorSettings?.Name ?? item.VendorItem?.VendorName;
            instance.ManufacturerId = item.ManufacturerItem?.ManufacturerId;
            instance.ManufacturerBusinessId = item.ManufacturerItem?.ManufacturerExternalId;
            instance.ManufacturerName = item.ManufacturerItem?.ManufacturerName;
            instance.ManufacturerItemId = item.ManufacturerItem?.OrderCode;
            instance.CategoryId = item.Category?.Id;
            instance.CategoryName = item.Category?.Name;
            instance.CategoryPath = item.Category?.CreateCategoryPath();

            // Device transfer stock events skip the location fields, leaving whatever the instance
            // already held.
            if (type != EventType.DeviceTransferStockEvent) {
                instance.StockLocationId = entity.StockLocationId;
                instance.StockLocationName = locationAssignmentView?.Location?.DisplayName;
                instance.StockLocationRule = locationAssignmentView?.Rule.GetName();
            }

            instance.Quantity = entity.Quantity;
            instance.Severity = EventSeverity.Info;
            instance.UnitOfMeasure = item.Units?.DispenseUnit?.ToString();
            // The timestamp is taken in UTC at fill time, not from the entity.
            instance.TimeStamp = DateTimeOffset.UtcNow;
            instance.SerialNumber = entity.SerialNumber;
            // Reset here and set afterwards by the assignment-based overload when that one is the
            // caller.
            instance.IsConsignment = false;
            instance.IsAssembly = item.IsAssembly;
            instance.IsSerialized = item.IsSerialized;

            return instance;
        }

        /// <summary>
        /// Writes each step onto numbered properties named after its Order by reflection; a step
        /// with Order 3 sets Level3Id, Definition3Id, Level3Name, Definition3Value, Value3 and
        /// CostCarrier3. If the runtime event type has no property with that name, GetProperty
        /// returns null and SetValue throws.
        /// </summary>
        public static TEvent FillCostAllocations<TEvent, TEntityCostAllocation>(
            this TEvent instance,
            ICollection<TEntityCostAllocation> entityCostAllocations)
            where TEvent : ICostAllocationEvent
            where TEntityCostAllocation : CostAllocationStructureStep {
            // Uses the runtime type rather than TEvent, so numbered properties declared on the
            // concrete event class are found.
            var propertyOwnerType = instance.GetType();

            // A null collection becomes an empty array, leaving all numbered properties untouched.
            var allocations = entityCostAllocations?.OrderBy(x => x.Order).ToArray() ??
                          new TEntityCostAllocation[0];

            foreach (var costAllocation in allocations) {
                propertyOwnerType.GetProperty($"Level{costAllocation.Order}Id").SetValue(instance, costAllocation.LevelId);
                propertyOwnerType.GetProperty($"Definition{costAllocation.Order}Id").SetValue(instance, costAllocation.DefinitionId);
                propertyOwnerType.GetProperty($"Level{costAllocation.Order}Name").SetValue(instance, costAllocation.LevelName);
                propertyOwnerType.GetProperty($"Definition{costAllocation.Order}Value").SetValue(instance, costAllocation.DefinitionValue);
                propertyOwnerType.GetProperty($"Value{costAllocation.Order}").SetValue(instance, costAllocation.Value);
                propertyOwnerType.GetProperty($"CostCarrier{costAllocation.Order}").SetValue(instance, costAllocation.CostCarrier);
            }

            // Takes the level of the first physical step in Order sequence, or null when no step
            // is physical.
            instance.PhysicalLevelId = allocations.FirstOrDefault(ca => ca.IsPhysical)?.LevelId;

            return instance;
        }

        /// <summary>
        /// Without a serial number the same entity instance is returned uncopied; otherwise one
        /// clone is made per entry in SerialNumbers, so three serial numbers give three entities of
        /// quantity 1.
        /// </summary>
        public static IReadOnlyCollection<TEntity> SplitAndCloneBySerialNumbersIfAny<TEntity>(
            this TEntity entity,
            ObjectCopier copier)
            where TEntity : DailyUseOperationEntity, new() {
            if (string.IsNullOrEmpty(entity.SerialNumber)) {
                return new[] { entity };
            }

            return entity.SerialNumbers.Select(serialNumber => {
                var split = new TEntity();
                // All properties are copied first so that the serial number and quantity set next
                // override the copied values.
                copier.CopyProperties(entity, split);
                split.SerialNumber = serialNumber;
                split.Quantity = 1;
                return split;
            }).ToArray();
        }

        /// <summary>
        /// Splits by the given serialized instances instead of the entity's serial numbers; a null
        /// or empty array returns the original entity, and each instance yields one clone with its
        /// serial number and quantity 1.
        /// </summary>
        public static IReadOnlyCollection<TEntity> SplitAndCloneBySerialNumbersIfAny<TEntity>(
            this TEntity entity,
            SerializedItemInstanceView[] serializedItemInstances,
            ObjectCopier copier)
            where TEntity : DailyUseOperationEntity, new() {
            if (serializedItemInstances == null || serializedItemInstances.Length == 0) {
                return new[] { entity };
            }

            return serializedItemInstances.Select(instance => {
                var split = new TEntity();
                copier.CopyProperties(entity, split);
                split.SerialNumber = instance.SerialNumber;
                split.Quantity = 1;
                return split;
            }).ToArray();
        }
    }
}
