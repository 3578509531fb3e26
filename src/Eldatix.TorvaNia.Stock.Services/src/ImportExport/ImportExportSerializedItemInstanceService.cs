/*
 * Adapts serialized item instances to the import/export layer and sends stock events when their
 * placement changes. SetupInstance turns an imported row into an entity. It resolves the item from
 * its external id, the stock location from the device, storage device, module and location names,
 * and the custom field values from a name-keyed dictionary. Add, Update and Delete wrap the base
 * storage calls and send withdraw and placement events against the matching item location
 * assignment. MapEntity does the reverse for export, filling those names and the custom field
 * dictionary from a Context that CreateContext fills with the custom field definitions.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Stock.Extensions;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public sealed class ImportExportSerializedItemInstanceService : DataTransferStorageServiceWrapper<SerializedItemInstance, ImportExportSerializedItemInstance, ImportExportSerializedItemInstanceService.Context>, IImportExportSerializedItemInstanceService
    {
        private readonly ICustomFieldService _customFieldService;
        private readonly IEventSendingService _eventSendingService;
        private readonly IItemLocationAssignmentService _itemLocationAssignmentService;
        private readonly IItemIdStore _itemIdStore;
        private readonly IStockLocationIdStore _stockLocationIdStore;
        /// <summary>
        /// Passing CurrentTimeZone as a factory defers the settings read until SetupInstance first
        /// converts custom fields; the value is then cached for the life of this service.
        /// </summary>
        private readonly Lazy<Domain.Model.TimeZoneInfoView> _timeZoneLazy;

        public ImportExportSerializedItemInstanceService(
            ICustomFieldService customFieldService,
            IEventSendingService eventSendingService,
            IItemLocationAssignmentService itemLocationAssignmentService,
            ISerializedItemInstanceService service,
            IGeneralSettingsService generalSettings,
            IItemIdStore itemIdStore,
            IStockLocationIdStore stockLocationIdStore,
            ObjectCopier objectCopier)
            : base(service, objectCopier)
        {
            _customFieldService = customFieldService;
            _eventSendingService = eventSendingService;
            _itemLocationAssignmentService = itemLocationAssignmentService;
            _itemIdStore = itemIdStore;
            _stockLocationIdStore = stockLocationIdStore;
            _timeZoneLazy = new Lazy<Domain.Model.TimeZoneInfoView>(generalSettings.CurrentTimeZone);
        }

        public override ImportExportSerializedItemInstance SetupInstance(IImportedInstance importedInstance)
        {
            // The set of column names present in the import row; the checks below use it to tell a
            // column that was supplied empty from one that was left out.
            var importedProperties = EntityConfigurationHelper.GetImportedProperties(importedInstance);
            // Setup loads any stored entity with its custom field values; the callback keeps the
            // stored values when the import has no custom field column, so a file without that
            // column does not wipe them.
            var entity = Setup(
                (ImportExportSerializedItemInstance)importedInstance.Instance,
                importedProperties,
                query => query.Include(x => x.CustomFieldValues),
                (x, existing) =>
                {
                    if (!importedProperties.ContainsCustomFieldsProperty())
                    {
                        x.CustomFieldValues = existing.CustomFieldValues;
                    }
                });

            // Rows that give an external item id have ItemId replaced by the internal id from the
            // store; otherwise ItemId stays as set.
            if (!string.IsNullOrEmpty(entity.ItemExternalId))
            {
                entity.ItemId = _itemIdStore.GetItemId(entity.ItemExternalId);
            }

            // Starts from the current location id, so a row that names no location leaves it
            // unchanged.
            var stockLocationId = entity.StockLocationId;
            // The location is cleared only when all four name columns are in the import and all
            // four are empty; a partly filled set, for example only DeviceName, keeps the current
            // id.
            if (importedProperties.Contains(nameof(entity.DeviceName))
                && string.IsNullOrEmpty(entity.DeviceName)
                && importedProperties.Contains(nameof(entity.StorageDeviceName))
                && string.IsNullOrEmpty(entity.StorageDeviceName)
                && importedProperties.Contains(nameof(entity.StorageModuleName))
                && string.IsNullOrEmpty(entity.StorageModuleName)
                && importedProperties.Contains(nameof(entity.StockLocationName))
                && string.IsNullOrEmpty(entity.StockLocationName))
            {
                stockLocationId = null;
            }

            // A lookup needs the device, storage device and location names; the module name is
            // optional. Example: DeviceName A, StorageDeviceName B, StockLocationName C and no
            // module fall through to the second branch, which looks up C with an empty module
            // name.
            if (!string.IsNullOrEmpty(entity.DeviceName)
                && !string.IsNullOrEmpty(entity.StorageDeviceName)
                && !string.IsNullOrEmpty(entity.StorageModuleName)
                && !string.IsNullOrEmpty(entity.StockLocationName))
            {
                stockLocationId = _stockLocationIdStore.GetStockLocationId(entity.StockLocationName, entity.StorageDeviceName, entity.DeviceName, entity.StorageModuleName);
            }
            else if (!string.IsNullOrEmpty(entity.DeviceName)
                && !string.IsNullOrEmpty(entity.StorageDeviceName)
                && !string.IsNullOrEmpty(entity.StockLocationName))
            {
                stockLocationId = _stockLocationIdStore.GetStockLocationId(entity.StockLocationName, entity.StorageDeviceName, entity.DeviceName, entity.StorageModuleName);
            }

            if (entity.StockLocationId != stockLocationId)
            {
                entity.StockLocationId = stockLocationId;
            }

            // Custom fields arrive as a dictionary. They are converted to value entities against
            // the current definitions and time zone only when at least one is present; otherwise
            // the values set by Setup stay.
            if (entity.CustomFields?.Count > 0)
            {
                entity.CustomFieldValues = entity.CustomFields.ToValues<SerializedItemInstanceCustomFieldValue>(
                    _customFieldService.GetCustomFieldViews(Domain.Model.Lookups.CustomFieldEntity.SerializedItemInstance),
                    _timeZoneLazy.Value);
            }

            return entity;
        }

        /// <summary>
        /// The row is stored first. A placement event with quantity arguments 1 and 0 is then sent
        /// only if the item is assigned to the instance's location; an instance with no location
        /// sends nothing.
        /// </summary>
        public override void Add(ImportExportSerializedItemInstance instance)
        {
            base.Add(instance);
            var assignment = instance.StockLocationId == null
                ? null
                : _itemLocationAssignmentService.Get().Where(x => x.ItemId == instance.ItemId && x.LocationId == instance.StockLocationId).FirstOrDefault();
            if (assignment != null)
            {
                _eventSendingService.Send<PlacementEvent>(assignment, 1, 0, instance.SerialNumber);
            }
        }

        public override bool Update(ImportExportSerializedItemInstance instance, string id)
        {
            // The stored instance and its lot number are read before base.Update so the events can
            // refer to the old location and lot.
            var existing = Service.Get().Where(x => x.Id == id).SingleOrDefault();
            var lotNumber = existing?.LotNumber;

            ItemLocationAssignment withdrawAssignment = null;
            ItemLocationAssignment placementAssignment = null;

            // A location move withdraws from the old location's quantity setting for this item and
            // places into the new location's assignment. When existing is null and a new location
            // is set, only the placement side is filled.
            if (existing?.StockLocationId != instance.StockLocationId)
            {
                withdrawAssignment = existing?.StockLocationId == null
                    ? null
                    : existing.Location.ItemQuantitySettings
                        .Where(x => x.ItemId == instance.ItemId)
                        .FirstOrDefault();

                placementAssignment = GetAssignment(instance);
            }

            var changed = base.Update(instance, id);

            // For lot-tracked items a lot change overrides the move logic: withdraw from the old
            // location's assignment and place into the new one. The withdraw assignment is reused
            // when the location is unchanged, so a lot swap is recorded even without a move.
            if (_itemIdStore.HasLotTracking(instance.ItemId) && lotNumber != instance.LotNumber)
            {
                withdrawAssignment = GetAssignment(existing);
                placementAssignment = existing?.StockLocationId == instance.StockLocationId ? withdrawAssignment : GetAssignment(instance);
            }

            // The withdraw is sent before the placement; the withdraw carries the old lot number
            // and the placement the new one.
            if (withdrawAssignment != null)
            {
                _eventSendingService.Send<WithdrawEvent>(withdrawAssignment, 1, previousQuantity: 1, serialNumber: instance.SerialNumber, lotNumber: lotNumber);
            }

            if (placementAssignment != null)
            {
                _eventSendingService.Send<PlacementEvent>(placementAssignment, 1, 0, instance.SerialNumber, instance.LotNumber);
            }

            return changed;
        }

        public override bool Delete(string id)
        {
            // The assignment is found before base.Delete runs because it needs the instance's item
            // and location; an unknown id gives no assignment and no event.
            var existing = Service.Get().Where(x => x.Id == id).SingleOrDefault();

            var assignment = GetAssignment(existing);

            var changed = base.Delete(id);

            if (assignment != null)
            {
                _eventSendingService.Send<WithdrawEvent>(assignment, 1, previousQuantity: 1, serialNumber: existing.SerialNumber);
            }

            return changed;
        }

        /// <summary>
        /// Returns null for a null instance or one without a location; otherwise the first
        /// assignment matching the item and location, or null if none exists.
        /// </summary>
        private ItemLocationAssignment GetAssignment(SerializedItemInstance instance)
        {
            if (instance?.StockLocationId == null)
            {
                return null;
            }

            return _itemLocationAssignmentService.Get()
                .Where(x => x.ItemId == instance.ItemId && x.LocationId == instance.StockLocationId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Export mapping: the base copies plain properties, then the item's external id, the four
        /// location names and the custom field dictionary are filled in. Instances with no location
        /// keep those names unset, and a location whose names cannot be found gives null names.
        /// </summary>
        protected override ImportExportSerializedItemInstance MapEntity(SerializedItemInstance entity, Context context)
        {
            var importExportEntity = base.MapEntity(entity);

            importExportEntity.ItemExternalId = _itemIdStore.GetItemExternalId(entity.ItemId);

            if (entity.StockLocationId != null)
            {
                var locationInfo = _stockLocationIdStore.GetStockLocationNames(entity.StockLocationId);
                importExportEntity.DeviceName = locationInfo?.deviceName;
                importExportEntity.StorageDeviceName = locationInfo?.storageDeviceName;
                importExportEntity.StorageModuleName = locationInfo?.storageModuleName;
                importExportEntity.StockLocationName = locationInfo?.name;
            }

            // Custom field values are turned into views and keyed through the definitions held in
            // the context.
            importExportEntity.CustomFields = new Dictionary<string, object>(entity.CustomFieldValues.ToViews().ToIdValueDictionary(context.CustomFields));

            return importExportEntity;
        }

        /// <summary>
        /// Loads the serialized instance custom field definitions so MapEntity reads them from the
        /// context rather than fetching them itself.
        /// </summary>
        protected override Context CreateContext() =>
            new Context()
            {
                CustomFields = _customFieldService.GetCustomFieldViews(Domain.Model.Lookups.CustomFieldEntity.SerializedItemInstance)
            };

        public class Context
        {
            public IReadOnlyDictionary<string, Domain.Model.CustomFieldView> CustomFields { get; set; }
        }
    }
}
