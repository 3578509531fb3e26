/*
 * Translates between stored Item entities and flat ImportExportItem rows so items can be exported,
 * imported, updated and deleted in bulk. Export (GetMany) loads every item, its Default-culture
 * description and custom field values in one read-only unit of work, then maps each to a row,
 * turning vendor, manufacturer and category ids into names. Import runs in two steps:
 * SetupManyInstances merges each imported row onto its stored item and turns names back into ids,
 * then AddMany or UpdateMany write the result. Each write step runs in its own named unit of work
 * through the administration item service, with descriptions saved separately as translations.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Administration.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services.ImportExport;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation.Import;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.ImportExport
{
    public class ImportExportItemService : IImportExportItemService
    {
        private readonly IAdministrationItemService _itemService;
        private readonly IItemTranslationService _translationService;
        private readonly ICustomFieldService _customFieldService;
        private readonly IMasterDataIdsStore _masterDataIdsStore;
        private readonly IItemOwnCategoryStore _ownCategoryIdsStore;
        private readonly IItemCategoryRepository _categoryRepository;
        private readonly IItemCustomFieldValueRepository _itemCustomFieldValueRepository;
        private readonly IUnitOfWorkConfigurator _unitOfWorkConfigurator;

        /// <summary>
        /// Resolved only on first use, when imported custom field values are converted in
        /// SetupCustomFields.
        /// </summary>
        private readonly Lazy<TimeZoneInfoView> _timeZoneLazy;

        public ImportExportItemService(IAdministrationItemService itemService,
            IItemTranslationService translationService,
            ICustomFieldService customFieldService,
            IGeneralSettingsService generalSettings,
            IMasterDataIdsStore masterDataIdsStore,
            IItemOwnCategoryStore ownCategoryIdStore,
            IItemCategoryRepository categoryRepository,
            IItemCustomFieldValueRepository itemCustomFieldValueRepository,
            IUnitOfWorkConfigurator unitOfWorkConfigurator)
        {
            _itemService = itemService;
            _translationService = translationService;
            _customFieldService = customFieldService;
            _masterDataIdsStore = masterDataIdsStore;
            // Filled here because both directions use the store: Map for id-to-name lookups and
            // Build for name-to-id lookups.
            _masterDataIdsStore.FillIfRequired();
            _ownCategoryIdsStore = ownCategoryIdStore;
            _categoryRepository = categoryRepository;
            _itemCustomFieldValueRepository = itemCustomFieldValueRepository;
            _unitOfWorkConfigurator = unitOfWorkConfigurator;
            _timeZoneLazy = new Lazy<TimeZoneInfoView>(generalSettings.CurrentTimeZone);
        }
        #region IEntityService

        public bool Delete(string id)
        {
            // Get() builds the full export set through GetMany, so deleting one id maps every item
            // first; Single throws when no row, or more than one row, has this id.
            DeleteMany(new[] { Get().Single(x => x.Id == id) });
            return true;
        }
        public bool Delete(ImportExportItem instance)
        {
            DeleteMany(new[] { instance });
            return true;
        }

        /// <summary>
        /// Only the Ids of the given rows are used; the matching stored items are reloaded with
        /// ServiceCalibration before the unit of work opens, so the delete acts on stored entities
        /// rather than on the row objects.
        /// </summary>
        public void DeleteMany(IReadOnlyCollection<ImportExportItem> importExportItems)
        {
            var ids = new HashSet<string>(importExportItems.Select(x => x.Id));
            var items = _itemService.Get()
                .Include(x => x.ServiceCalibration)
                .Filter(ids, x => ids.Contains(x.Id), x => x, x => ids.Contains(x.Id))
                .ToArray();

            using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportItemService)}.{nameof(DeleteMany)}"))
            {
                _itemService.DeleteMany(items);
            }
        }

        public void Add(ImportExportItem importExportItem) => AddMany(new[] { importExportItem });

        public void AddMany(IReadOnlyCollection<ImportExportItem> importExportItems)
        {
            // Rows are matched back to items by ExternalId, so a duplicate or null ExternalId in
            // the batch throws here before anything is written.
            var importExportItemsByExternalId = importExportItems.ToDictionary(x => x.ExternalId);

            // copyNullValues false leaves the new Item's defaults wherever the row has null; the
            // two internal ids are then assigned directly.
            var objectCopier = new ObjectCopier(copyNullValues: false);
            var items = importExportItems
                .Select(x =>
                {
                    var item = new Item();
                    objectCopier.CopyProperties(x, item);
                    item.Source = ItemSource.Import;
                    item.AlternativeItemInternalId = x.AlternativeItemInternalId;
                    item.CategoryInternalId = x.CategoryInternalId;
                    return item;
                })
                .ToArray();

            // Maps the ExternalId of an item to the ExternalId of its alternative. Only rows that
            // name an alternative by external id but have no internal id land here, because their
            // alternative may be another item in this same batch that has no id yet.
            var alternativeItemExternalIdsMap = new Dictionary<string, string>();
            var itemsWithAlternatives = items
                .Where(x => importExportItemsByExternalId.TryGetValue(x.ExternalId, out var exportItem)
                    && exportItem.AlternativeItemExternalId != null
                    && x.AlternativeItemInternalId == null)
                .ToArray();
            foreach (var item in itemsWithAlternatives)
            {
                alternativeItemExternalIdsMap.Add(item.ExternalId, importExportItemsByExternalId[item.ExternalId].AlternativeItemExternalId);
                // The link is cleared for the first insert and set again after all items,
                // including the alternative, have been added.
                item.AlternativeItemId = null; ;
            }

            // The items must be added before the alternative links are resolved, because the Id
            // and InternalId of each new item are read back from the inserted objects afterwards.
            using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportItemService)}.{nameof(AddMany)}.Items"))
            {
                _itemService.AddMany(items);
            }

            if (itemsWithAlternatives.Length > 0)
            {
                // Alternatives are resolved only among the items created in this call. Example:
                // row A (ExternalId "A1", alternative "B1") and row B ("B1") are inserted, then
                // B's Id and InternalId are copied into A, and A is updated. If "B1" is not in the
                // batch, A keeps a null alternative.
                var createdItemsRelationsCache = items.ToDictionary(x => x.ExternalId, x => (x.InternalId, x.Id));
                foreach (var itemWithAlternative in itemsWithAlternatives)
                {
                    // alternativeItemInternalId holds the alternative's ExternalId, which is the
                    // key of createdItemsRelationsCache.
                    if (alternativeItemExternalIdsMap.TryGetValue(itemWithAlternative.ExternalId, out var alternativeItemInternalId)
                        && createdItemsRelationsCache.TryGetValue(alternativeItemInternalId, out var alternativeItemRelation))
                    {
                        itemWithAlternative.AlternativeItemId = alternativeItemRelation.Id;
                        itemWithAlternative.AlternativeItemInternalId = alternativeItemRelation.InternalId;
                    }
                }

                using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportItemService)}.{nameof(AddMany)}.UpdateAlternativeItems"))
                {
                    _itemService.UpdateMany(itemsWithAlternatives);
                }
            }

            // Descriptions are stored as Default-culture translations after the items exist,
            // pairing each item with its source row by ExternalId.
            using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportItemService)}.{nameof(AddMany)}.Descriptions"))
            {
                _translationService.AddOrUpdateMany("Default", items.Select(x => (x, importExportItemsByExternalId[x.ExternalId].Description)).ToArray());
            }
        }

        /// <summary>
        /// Everything is loaded up front, so Map works on in-memory dictionaries only. Translations
        /// are keyed by item InternalId, and an item with two Default entries makes ToDictionary
        /// throw. Items without custom field values get an empty group from the lookup.
        /// </summary>
        public IReadOnlyCollection<ImportExportItem> GetMany()
        {
            Dictionary<int, Item> items;
            Dictionary<int, string> translations;
            IReadOnlyDictionary<string, CustomFieldView> customFields;
            ILookup<int, CustomFieldValueView> customFieldValues;
            using (_unitOfWorkConfigurator.BeginReadOnlyUnitOfWork($"{nameof(ImportExportItemService)}.{nameof(Get)}"))
            {
                translations = _translationService.Get()
                    .Where(x => x.TranslationEntry.CultureCode == "Default")
                    .Select(x => new { x.ItemInternalId, x.TranslationEntry.Translation })
                    .ToDictionary(x => x.ItemInternalId, x => x.Translation);
                items = _itemService.Get()
                    .Include(x => x.ServiceCalibration)
                    .ToDictionary(x => x.InternalId);
                customFieldValues = _itemCustomFieldValueRepository.Get()
                    .Select(x => new
                    {
                        x.ItemInternalId,
                        x.Value,
                        x.CustomFieldId
                    })
                    .ToLookup(x => x.ItemInternalId, x => new CustomFieldValueView()
                    {
                        CustomFieldId = x.CustomFieldId,
                        Value = x.Value
                    });
                customFields = _customFieldService.GetItemCustomFieldViews();
                // ToArray runs the mapping before the read-only unit of work is disposed; a lazy
                // sequence would be enumerated after it closed.
                return items.Values
                    .Select(x => Map(x, items, translations, customFields, customFieldValues))
                    .ToArray();
            }
        }

        /// <summary>
        /// The queryable wraps the in-memory array, so filters on it run in memory over every
        /// mapped item, not in the database; Count therefore maps all items too.
        /// </summary>
        public IQueryable<ImportExportItem> Get() => GetMany().AsQueryable();
        #endregion IEntityService

        public int Count() => Get().Count();
        /// <summary>
        /// Reads ids straight from the items without mapping, with duplicates removed.
        /// </summary>
        public string[] GetIds() => _itemService.Get().Select(x => x.Id).Distinct().ToArray();

        #region Update
        public bool Update(ImportExportItem importExportItem, string id)
        {
            UpdateMany(new[] { importExportItem });
            return true;
        }
        /// <summary>
        /// Rows are handed to the item service as they are, each also treated as an Item, and
        /// descriptions are written afterwards in a separate unit of work as Default-culture
        /// translations.
        /// </summary>
        public void UpdateMany(IReadOnlyCollection<ImportExportItem> items)
        {
            using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportItemService)}.{nameof(UpdateMany)}.Items"))
            {
                _itemService.UpdateMany(items);
            }

            using (_unitOfWorkConfigurator.BeginUnitOfWork($"{nameof(ImportExportItemService)}.{nameof(UpdateMany)}.Descriptions"))
            {
                _translationService.AddOrUpdateMany("Default", items.Select(x => ((Item)x, x.Description)).ToArray());
            }
        }

        /// <summary>
        /// Assemblies keep their units untouched. Every other item gets each missing unit field
        /// from QuantityUnits.Default one at a time, so set values survive. Example: Units with
        /// only DispenseUnit set keep it and receive the default purchase unit and both default
        /// ratios.
        /// </summary>
        internal static void SetMissingUnits(ImportExportItem instance)
        {
            if (instance?.IsAssembly == true)
            {
                return;
            }

            instance.Units = instance.Units ?? new QuantityUnits();
            if (instance.Units.DispenseUnit == null)
            {
                instance.Units.DispenseUnit = QuantityUnits.Default.DispenseUnit;
            }
            if (instance.Units.PurchaseUnit == null)
            {
                instance.Units.PurchaseUnit = QuantityUnits.Default.PurchaseUnit;
            }
            if (instance.Units.PurchaseUnitRatio == null)
            {
                instance.Units.PurchaseUnitRatio = QuantityUnits.Default.PurchaseUnitRatio;
            }
            if (instance.Units.DispenseUnitRatio == null)
            {
                instance.Units.DispenseUnitRatio = QuantityUnits.Default.DispenseUnitRatio;
            }
        }
        #endregion Update

        #region SetupInstance
        private static readonly HashSet<string> CustomFieldsNames = new HashSet<string>
        {
            $"{nameof(Item.CustomField1)}",
            $"{nameof(Item.CustomField2)}",
            $"{nameof(Item.CustomField3)}"
        };

        /// <summary>
        /// Null or empty input gives an empty result without any queries.
        /// </summary>
        public IDictionary<IImportedInstance, ImportExportItem> SetupManyInstances(IReadOnlyCollection<IImportedInstance> instances)
        {
            if (!(instances?.Any() ?? false))
            {
                return new Dictionary<IImportedInstance, ImportExportItem>();
            }

            // The imported column set is read from the first row and applied to every row, so all
            // rows in the batch are treated as having the same columns.
            var importedProperties = (EntityConfigurationHelper.GetImportedProperties(instances.First()));

            //Caches for further mapping entities
            var existingIds = new HashSet<string>(instances.Select(x => ((ImportExportItem)x.Instance).Id).Where(x => x != null));
            // Only rows that carry an Id can match a stored item. Rows without one, or with an
            // unknown Id, are passed through as new items by SetupEntity.
            var existingItems = _itemService.Get()
                .Include(x => x.ServiceCalibration)
                .Filter(existingIds, x => existingIds.Contains(x.Id), x => x, x => existingIds.Contains(x.Id))
                .ToDictionary(x => x.Id);
            // Grouped by item Id. A missing key yields an empty group, so an item with no stored
            // values ends up with an empty list.
            var customFieldValues = _itemCustomFieldValueRepository.Get()
                .Filter(existingIds, x => existingIds.Contains(x.ItemId), x => x, x => existingIds.Contains(x.ItemId))
                .Select(x => new
                {
                    x.ItemId,
                    x.Value,
                    x.CustomFieldId
                })
                .ToLookup(x => x.ItemId, x => new ItemCustomFieldValue()
                {
                    Value = x.Value,
                    CustomFieldId = x.CustomFieldId
                });
            // Queried only if a matched row lacks the Description column, and then only once for
            // the whole batch.
            var defaultTranslationsLazy = new Lazy<Dictionary<string, string>>(() =>
                _translationService.Get()
                    .Where(x => x.TranslationEntry.CultureCode == "Default")
                    .Filter(existingIds, x => existingIds.Contains(x.ItemId), x => x, x => existingIds.Contains(x.ItemId))
                    .Select(x => new
                    {
                        x.ItemId,
                        x.TranslationEntry.Translation
                    })
                    .ToDictionary(x => x.ItemId, x => x.Translation)
            );
            var itemCustomFields = _customFieldService.GetItemCustomFieldViews();

            var alternativeItemsExternalIds =
                new HashSet<string>(instances.Select(x => ((ImportExportItem)x.Instance).AlternativeItemExternalId).Where(x => x != null));
            //Dictionary<ExternalId, ImportedItemId>
            IDictionary<string, (string, int?)> existingAlternativeItems = null;
            // The dictionary stays null when no row names an alternative. Build calls TryGetValue
            // only for a non-empty AlternativeItemExternalId, which can only occur when this set
            // is non-empty and the dictionary was built. Unlike AddMany, alternatives here resolve
            // only against items already stored.
            if (alternativeItemsExternalIds?.Any() ?? false)
            {
                existingAlternativeItems = _itemService.Get()
                    .Filter(
                        alternativeItemsExternalIds,
                        x => alternativeItemsExternalIds.Contains(x.ExternalId),
                        x => new { x.Id, x.ExternalId, x.InternalId },
                        x => alternativeItemsExternalIds.Contains(x.ExternalId)
                    )
                    .ToDictionary(x => x.ExternalId, x => (x.Id, (int?)x.InternalId));
            }

            // Indexed by (Name, ParentId) so a category path can be walked level by level. It is
            // loaded once, on the first row that has category columns.
            var categoriesCacheLazy = new Lazy<ILookup<(string Name, string ParentId), (string Id, int? InternalId)>>(() =>
                _categoryRepository.Get()
                    .Select(x => new { x.InternalId, x.Id, x.ParentId, x.Name })
                    .ToLookup(x => (x.Name, x.ParentId), x => (x.Id, (int?)x.InternalId))
            );

            // Starts from a deep copy of the stored item, then overlays only the imported columns,
            // and only their non-null values, so an empty cell in the file keeps the stored value.
            ImportExportItem SetupEntity(ImportExportItem instance)
            {
                if (string.IsNullOrEmpty(instance?.Id)
                    || !existingItems.TryGetValue(instance.Id, out var item))
                {
                    return instance;
                }

                var copy = new ObjectDeepCopier(new ObjectDeepCopierContractResolver(
                    $"{nameof(Item.ServiceCalibration)}")
                ).Copy<ImportExportItem>(item);
                new ObjectCopier(copyNullValues: false, maximalRecursionDepth: 2)
                    .CopyProperties(instance, copy, importedProperties);
                // Neither copier carries InternalId or IsDeleted, so both are assigned directly: the
                // row's value when the row has the column, else the stored one.
                copy.InternalId = importedProperties.Contains(nameof(ImportExportItem.InternalId)) ? instance.InternalId : item.InternalId;
                copy.IsDeleted = importedProperties.Contains(nameof(ImportExportItem.IsDeleted)) ? instance.IsDeleted : item.IsDeleted;

                // Without a Description column the stored Default translation is kept, since the
                // row itself carries no description.
                if (!importedProperties.Contains(nameof(ImportExportItem.Description)))
                {
                    copy.Description = defaultTranslationsLazy.Value.TryGetValue(item.Id, out var translation)
                        ? translation
                        : null;
                }

                // Without custom field columns the stored values are carried over; otherwise
                // SetupCustomFields replaces them from the row.
                if (!ImportExportCustomFieldsExtensions.ContainsCustomFieldsProperty(importedProperties))
                {
                    copy.CustomFieldValues = customFieldValues[item.Id]?.ToList() ?? new List<ItemCustomFieldValue>();
                }

                return copy;
            }

            IImportedInstance SetupCustomFields(IImportedInstance importedInstance, ImportExportItem instance)
            {
                // Runs only when the row has at least one custom field entry. The conversion uses
                // the item custom field definitions and the configured time zone; an empty row
                // keeps the values set by SetupEntity.
                if (instance.CustomFields?.Count > 0)
                {
                    instance.CustomFieldValues = ((Dictionary<string, object>)instance.CustomFields).ToValues<ItemCustomFieldValue>(
                        itemCustomFields, _timeZoneLazy.Value);
                }
                return importedInstance;
            }

            // The order matters: the merge comes first, then custom fields, then names are
            // resolved to ids, and unit defaults are filled in last, so every later step sees the
            // merged values.
            ImportExportItem Build(IImportedInstance importedInstance)
            {
                var instance = SetupEntity((ImportExportItem)importedInstance.Instance);
                importedInstance = SetupCustomFields(importedInstance, instance);

                // Each name column resolves to an id through the master data store, and the owning
                // child object is created when the merged item has none.
                if (!string.IsNullOrEmpty(instance.ManufacturerName))
                {
                    instance.ManufacturerItem = instance.ManufacturerItem ?? new ManufacturerItem();
                    instance.ManufacturerItem.ManufacturerId = _masterDataIdsStore.GetManufacturerId(instance.ManufacturerName);
                }

                if (!string.IsNullOrEmpty(instance.VendorName))
                {
                    instance.VendorItem = instance.VendorItem ?? new VendorItem();
                    instance.VendorItem.VendorId = _masterDataIdsStore.GetVendorId(instance.VendorName);
                }

                if (!string.IsNullOrEmpty(instance.ServiceVendorName))
                {
                    instance.ServiceCalibration = instance.ServiceCalibration ?? new ServiceCalibration();
                    instance.ServiceCalibration.ServiceVendorId = _masterDataIdsStore.GetVendorId(instance.ServiceVendorName);
                }

                if (!string.IsNullOrEmpty(instance.AlternativeItemExternalId)
                    && existingAlternativeItems.TryGetValue(instance.AlternativeItemExternalId, out var mapped))
                {
                    instance.AlternativeItemId = mapped.Item1;
                    instance.AlternativeItemInternalId = mapped.Item2;
                }

                // Category levels are read from the raw imported row, not the merged copy, as
                // CategoryTreeItem, CategoryTreeItem2 up to CategoryTreeItem20. Empty levels are
                // skipped, so a gap between filled levels closes up.
                if (importedProperties.Contains(nameof(ImportExportItem.CategoryTreeItem)))
                {
                    var importedItem = (ImportExportItem)importedInstance.Instance;
                    var categoryNodes = new List<string>();
                    const int maxCategoryLevelNumber = 20;
                    var propertiesInfo = importedItem.GetType().GetProperties().Where(x => x.Name.StartsWith(nameof(ImportExportItem.CategoryTreeItem)));
                    for (var i = 0; i < maxCategoryLevelNumber; i++)
                    {
                        var index = i == 0 ? string.Empty : (i + 1).ToString();
                        var value = propertiesInfo.First(x => x.Name == $"{nameof(ImportExportItem.CategoryTreeItem)}{index}").GetValue(importedItem);
                        if (value != null)
                        {
                            categoryNodes.Add(value.ToString());
                        }
                    }

                    (string Id, int? InternalId) safeCategoryCopy = default;
                    // Each level is looked up under the previous level's Id, starting from a null
                    // parent. Example: "Tools" then "Drills" finds ("Tools", null) as (T, 5), then
                    // ("Drills", T) as (D, 9), so the item gets category D and internal id 9. When
                    // a level is not found the pair resets to default, and the next level is
                    // searched among null-parent categories.
                    foreach (var node in categoryNodes)
                    {
                        safeCategoryCopy =
                            categoriesCacheLazy.Value[(node, safeCategoryCopy.Id)]?.FirstOrDefault()
                                ?? default;
                    }
                    // If the category columns are present but all empty, the item's category is
                    // cleared to null.
                    instance.CategoryId = safeCategoryCopy.Id;
                    instance.CategoryInternalId = safeCategoryCopy.InternalId;
                }

                // The service type is written only when its column was imported and has a value,
                // so a missing cell keeps the stored calibration type.
                if (importedProperties.Contains(nameof(ImportExportItem.ServiceType)) && instance.ServiceType != null)
                {
                    instance.ServiceCalibration = instance.ServiceCalibration ?? new ServiceCalibration();
                    instance.ServiceCalibration.Type = instance.ServiceType.GetValueOrDefault();
                }

                SetMissingUnits(instance);

                return instance;
            }

            // Keyed by the imported instance itself; passing the same instance twice makes Add
            // throw.
            var typeInstances = new Dictionary<IImportedInstance, ImportExportItem>();
            foreach (var instance in instances)
            {
                typeInstances.Add(instance, Build(instance));
            }

            return typeInstances;
        }

        /// <summary>
        /// Single is safe here because one input yields exactly one entry, unless the input is
        /// null.
        /// </summary>
        public ImportExportItem SetupInstance(IImportedInstance importedInstance) =>
            SetupManyInstances(new[] { importedInstance }).Single().Value;
        #endregion SetupInstance

        #region Mapping
        /// <summary>
        /// Builds one export row from the caches loaded in GetMany. Properties are copied without
        /// nulls, then the description, alternative, names, service type, custom fields and
        /// category are filled in from the caches and the master data store.
        /// </summary>
        ImportExportItem Map(Item item,
            IDictionary<int, Item> itemsCache,
            IDictionary<int, string> translationsCache,
            IReadOnlyDictionary<string, CustomFieldView> customFields,
            ILookup<int, CustomFieldValueView> customFieldValues)
        {
            var exportItem = new ImportExportItem();
            var objectCopier = new ObjectCopier(copyNullValues: false);
            objectCopier.CopyProperties(item, exportItem);

            exportItem.Description = translationsCache.ContainsKey(item.InternalId)
                ? translationsCache[item.InternalId]
                : null;

            // The alternative's ExternalId comes from the item found by AlternativeItemInternalId
            // in the full cache; if that internal id is null or not in the cache, the column is
            // left null even though AlternativeItemId is set.
            if (!string.IsNullOrEmpty(item.AlternativeItemId))
            {
                exportItem.AlternativeItemExternalId = item.AlternativeItemInternalId != null
                    && itemsCache.ContainsKey(item.AlternativeItemInternalId.Value)
                    ? itemsCache[item.AlternativeItemInternalId.Value].ExternalId
                    : null;
            }

            if (!string.IsNullOrEmpty(item.VendorItem?.VendorId))
            {
                exportItem.VendorName = _masterDataIdsStore.GetVendorName(item.VendorItem.VendorId);
            }

            if (!string.IsNullOrEmpty(item.ManufacturerItem?.ManufacturerId))
            {
                exportItem.ManufacturerName = _masterDataIdsStore.GetManufacturerName(item.ManufacturerItem.ManufacturerId);
            }

            if (!string.IsNullOrEmpty(item.ServiceCalibration?.ServiceVendorId))
            {
                exportItem.ServiceVendorName = _masterDataIdsStore.GetVendorName(item.ServiceCalibration.ServiceVendorId);
            }

            // Only values that are defined members of ServiceType are exported; any other stored
            // number leaves the column empty.
            if (item.ServiceCalibration?.Type != null
                && Enum.IsDefined(typeof(ServiceType), item.ServiceCalibration.Type))
            {
                exportItem.ServiceType = item.ServiceCalibration.Type;
            }

            // Items without custom field values get an empty group from the lookup, so the export
            // always carries a dictionary.
            exportItem.CustomFields = new Dictionary<string, object>(
                ((customFieldValues[item.InternalId] ?? new CustomFieldValueView[0]).ToIdValueDictionary(customFields)));

            MapOwnCategory(exportItem, item);

            return exportItem;
        }

        /// <summary>
        /// Writes the i-th node of the item's category tree into CategoryTreeItem for i = 0 and
        /// CategoryTreeItem{i+1} after that, the same naming Build reads. Example: nodes ["Tools",
        /// "Drills"] set CategoryTreeItem to "Tools" and CategoryTreeItem2 to "Drills". A tree
        /// deeper than the available properties makes First throw.
        /// </summary>
        private void MapOwnCategory(ImportExportItem exportItem, Item item)
        {
            var categoryNodes = _ownCategoryIdsStore.GetTreeById(item.CategoryId);

            var ieProperties = exportItem.GetType().GetProperties().Where(x => x.Name.StartsWith(nameof(exportItem.CategoryTreeItem)));

            for (int i = 0; i < categoryNodes.Length; i++)
            {
                var index = i == 0 ? string.Empty : (i + 1).ToString();
                ieProperties.First(x => x.Name == $"{nameof(ImportExportItem.CategoryTreeItem)}{index}").SetValue(exportItem, categoryNodes[i]);
            }
        }
        #endregion Mapping
    }
}
