/*
 * Extends the base item service so that adds, updates and deletes also keep dependent data
 * consistent, and adds administration queries. Add and update paths first run a batch hook that
 * derives StandardCost from the vendor price, converted with the vendor's currency, which is
 * fetched from the master-data client only once a cost actually has to be computed. The update
 * hook compares each item with its stored copy to react to assembly and serialized flag changes.
 * The delete hook removes dependent records and clears alternative-item references before the base
 * delete runs.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using Eldatix.TorvaNia.Stock.Services.Helpers;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Notifications.Client.Contracts;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Tasks.Contracts;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.MasterData.Client.Proxies;
using Eldatix.TorvaNia.AdminPortal.Resources.Resources;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    public sealed class AdministrationItemService : ItemService, IAdministrationItemService
    {
        private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
        private readonly IAdministrationItemDeviceAssignmentService _itemDeviceAssignmentService;
        private readonly IStockNotificationClient _stockNotificationClient;
        private readonly Lazy<IMasterDataClient> _masterDataClientLazy;
        private readonly IItemTranslationService _itemTranslationService;
        private readonly ICostAllocationInstanceItemRelationService _caInstanceItemRelationService;
        private readonly IAssemblyItemRelationRepository _assemblyItemRelationRepository;
        private readonly ISettingValueService _settingValueService;
        private readonly IDocumentStreamService _documentStreamService;
        private readonly IAdministrationStockLocationService _stockLocationService;

        /// <summary>
        /// The client is built through the factory on first access only, so operations that never
        /// need vendor data never create it.
        /// </summary>
        private IMasterDataClient MasterDataClient => _masterDataClientLazy.Value;

        /// <summary>
        /// The base Repository is passed in as IAdministrationItemRepository by the constructor, so
        /// this cast holds for every instance built through it.
        /// </summary>
        private IAdministrationItemRepository AdministrationItemRepository => (IAdministrationItemRepository)Repository;

        public AdministrationItemService(
            IAdministrationItemRepository repository,
            ISerializedItemInstanceRepository serializedItemInstanceRepository,
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            ICustomFieldRepository customFieldRepository,
            IItemCustomFieldValueRepository customFieldValueRepository,
            IServiceCalibrationRepository serviceCalibrationRepository,
            IItemCategoryService itemCategoryService,
            ISparePartRelationService sparePartRelationService,
            IAdministrationItemDeviceAssignmentService itemDeviceAssignmentService,
            IItemTranslationService itemTranslationService,
            IItemNotificationService itemNotificationService,
            IDocumentService documentService,
            IDocumentStreamService documentStreamService,
            ICostAllocationInstanceItemRelationService caInstanceItemRelationService,
            IAssemblyItemRelationRepository assemblyItemRelationRepository,
            IAdministrationStockLocationService stockLocationService,
            ISettingValueService settingValueService,
            ITasksService tasksService,
            IStockNotificationClient stockNotificationClient,
            IMasterDataClientFactory masterDataClientFactory,
            ICodeEntityService codeEntityService,
            ObjectCopier copier)
            : base(
                repository,
                serializedItemInstanceRepository,
                itemDeviceAssignmentRepository,
                customFieldRepository,
                customFieldValueRepository,
                itemCategoryService,
                tasksService,
                sparePartRelationService,
                copier,
                itemNotificationService,
                documentService,
                codeEntityService)
        {
            _itemTranslationService = itemTranslationService;
            _serviceCalibrationRepository = serviceCalibrationRepository;
            _itemDeviceAssignmentService = itemDeviceAssignmentService;
            _stockNotificationClient = stockNotificationClient;
            _caInstanceItemRelationService = caInstanceItemRelationService;
            _assemblyItemRelationRepository = assemblyItemRelationRepository;
            _settingValueService = settingValueService;
            _documentStreamService = documentStreamService;
            _stockLocationService = stockLocationService;

            // Passing the factory method rather than its result defers creation; Lazy runs it at
            // most once and then reuses the same client.
            _masterDataClientLazy = new Lazy<IMasterDataClient>(masterDataClientFactory.Create);
        }

        /// <summary>
        /// After the base copy, the internal foreign keys are copied only when the matching public
        /// id is set. When AlternativeItemId or CategoryId is null the internal id is cleared, so a
        /// removed reference cannot survive through a stale internal key.
        /// </summary>
        protected override void CopyProperties(Item source, Item target)
        {
            base.CopyProperties(source, target);
            target.AlternativeItemInternalId = source.AlternativeItemId == null ? (int?)null : source.AlternativeItemInternalId;
            target.CategoryInternalId = source.CategoryId == null ? (int?)null : source.CategoryInternalId;
        }

        /// <summary>
        /// The standard cost is filled in before the base add, so the stored items already carry
        /// the derived value.
        /// </summary>
        public override void AddMany(IReadOnlyCollection<Item> items)
        {
            OnAddMany(items);
            base.AddMany(items);
        }

        public override void Add(Item item)
        {
            // A single item goes through the same batch hook as a one-element array, so single and
            // batch adds derive the cost the same way.
            OnAddMany(new [] { item });
            base.Add(item);
        }

        /// <summary>
        /// For each new item, overwrites StandardCost with the value derived from the vendor price,
        /// even when the caller supplied one. An item without a vendor price ends up with a null
        /// cost.
        /// </summary>
        private void OnAddMany(IReadOnlyCollection<Item> items)
        {
            // A null or empty collection makes this a no-op, so no currency lookup is ever
            // prepared.
            if (items?.Any() != true)
            {
                return;
            }

            // Shared by all items of the batch, so vendor currencies are fetched at most once per
            // call and only when some item has a nonzero price.
            var vendorCurrenciesLazy = GetVendorCurrenciesLazy(items);

            foreach (var item in items)
            {
                Add(item);
            }

            void Add(Item item)
            {
                item.StandardCost = CalculateStandardCost(item, vendorCurrenciesLazy);
            }
        }

        /// <summary>
        /// The hook runs before the base update because it needs the stored values to detect what
        /// changed.
        /// </summary>
        public override void UpdateMany(IReadOnlyCollection<Item> items)
        {
            OnUpdateMany(items);
            base.UpdateMany(items);
        }

        public override bool Update(Item item, string id)
        {
            OnUpdateMany(new [] { item });
            return base.Update(item, id);
        }

        /// <summary>
        /// Per item, decides whether StandardCost must be recalculated and cleans up data that no
        /// longer fits when an item stops being an assembly or stops being serialized.
        /// </summary>
        private void OnUpdateMany(IReadOnlyCollection<Item> items)
        {
            if (items?.Any() != true)
            {
                return;
            }

            // Read once per batch; when this setting is on, every updated item's cost is
            // recalculated whatever value it carries.
            var isStandardCostCalculatedFromPurchaseCost = _settingValueService.IsStandardCostCalculatedFromPurchaseCost();
            var vendorCurrenciesLazy = GetVendorCurrenciesLazy(items);
            var itemsToNotifyNameChange = new List<(string itemId, string name)>();
            var itemsToNotifyExternalIdChange = new List<(string itemId, string externalId)>();
            // The id set drives the batched relation and instance queries below, so each of them
            // filters on all items of the batch at once.
            var ids = new HashSet<string>(items.Select(x => x.Id));

            // Assembly relations for the whole batch are loaded only if some item turns from
            // assembly into non-assembly, and then only once, grouped by AssemblyId.
            var assemblyItemsLazy = new Lazy<ILookup<string, AssemblyItemRelation>>(() =>
                _assemblyItemRelationRepository.Get()
                    .Filter(ids, x => ids.Contains(x.AssemblyId), x => x, x => ids.Contains(x.AssemblyId)).ToLookup(x => x.AssemblyId));

            // Serialized instances are loaded the same way, only when some item stops being
            // serialized, grouped by ItemId.
            var serializedItemsLazy = new Lazy<ILookup<string, SerializedItemInstance>>(() =>
                _serializedItemInstanceRepository.Get()
                    .Filter(ids, x => ids.Contains(x.ItemId), x => x, x => ids.Contains(x.ItemId)).ToLookup(x => x.ItemId));

            foreach (var item in items)
            {
                Update(item, item.Id);
            }

            void Update(Item item, string id)
            {
                var storageItem = ItemRepository.Find(id); // Important to use Find for checking old values

                // When the stored entity is the same object as the incoming one, old and new
                // values cannot be told apart, so the value counts as changed.
                var name = (ReferenceEquals(storageItem, item) || storageItem.Name != item.Name) ? item.Name : null;
                var externalId = (ReferenceEquals(storageItem, item) || storageItem.ExternalId != item.ExternalId) ? item.ExternalId : null;
                if (name != null)
                {
                    itemsToNotifyNameChange.Add((id, name));
                }

                if (externalId != null)
                {
                    itemsToNotifyExternalIdChange.Add((id, externalId));
                }

                // Recalculation happens when the cost is missing or zero, when the setting forces
                // a purchase-cost basis, or when the item stops being an assembly. For example, a
                // non-assembly item with StandardCost 12.5 and the setting off keeps 12.5
                // unchanged.
                if (item.StandardCost == null
                    || item.StandardCost == 0
                    || isStandardCostCalculatedFromPurchaseCost
                    || (storageItem.IsAssembly && !item.IsAssembly))
                {
                    // If no cost can be derived (no vendor price), the existing cost is kept, and
                    // a missing one becomes 0, so after this line StandardCost is never null.
                    item.StandardCost = CalculateStandardCost(item, vendorCurrenciesLazy) ?? item.StandardCost ?? 0;
                }

                // An item that is no longer an assembly loses all of its component relations. An
                // ILookup returns an empty sequence for an id without relations, so no key check
                // is needed.
                if (storageItem.IsAssembly && !item.IsAssembly)
                {
                    foreach (var relation in assemblyItemsLazy.Value[id])
                    {
                        _assemblyItemRelationRepository.Delete(relation);
                    }
                }
                else if (!storageItem.IsAssembly && item.IsAssembly)
                {
                    // An item that becomes an assembly gets cost 0 here, overriding any value
                    // computed above.
                    item.StandardCost = 0;
                }

                // When serialization is switched off, every serial instance of the item is
                // deleted.
                if (storageItem.IsSerialized && !item.IsSerialized)
                {
                    foreach (var instance in serializedItemsLazy.Value[id])
                    {
                        _serializedItemInstanceRepository.Delete(instance);
                    }
                }
            }
        }

        public override void DeleteMany(IReadOnlyCollection<Item> items)
        {
            OnDeleteMany(items);
            base.DeleteMany(items);
        }

        /// <summary>
        /// Loads the item first because the delete hook needs its flags and id; an unknown id
        /// returns false before any dependent data is touched.
        /// </summary>
        public override bool Delete(string id)
        {
            var item = Repository.Get(id);
            if (item == null)
            {
                return false;
            }

            OnDeleteMany(new[] { item });
            return base.Delete(id);
        }

        /// <summary>
        /// Deletes all records tied to the deleted items, in the order item device assignments,
        /// translations, cost allocation links, assembly relations, and then clears references from
        /// other items. Everything runs before the base delete removes the items themselves.
        /// </summary>
        private void OnDeleteMany(IReadOnlyCollection<Item> items)
        {
            if (items?.Any() != true)
            {
                return;
            }

            var ids = new HashSet<string>(items.Select(x => x.Id));

            // Materialised with ToArray so the batch delete works on a fixed set instead of a
            // query that the deletes would change.
            var itemDeviceAssignments = _itemDeviceAssignmentService.Get()
                .Filter(ids, x => ids.Contains(x.ItemId), x => x, x => ids.Contains(x.ItemId))
                .ToArray();

            _itemDeviceAssignmentService.DeleteMany(itemDeviceAssignments);

            // TranslationEntry is included so each translation is loaded together with its entry
            // before the translation service deletes it.
            foreach (var translation in _itemTranslationService.Get().Include(x => x.TranslationEntry)
                .Filter(ids, x => ids.Contains(x.ItemId), x => x, x => ids.Contains(x.ItemId)).ToArray())
            {
                _itemTranslationService.Delete(translation);
            }

            foreach (var costAllocationInstanceItem in _caInstanceItemRelationService.Get()
                .Filter(ids, x => ids.Contains(x.ItemId), x => x, x => ids.Contains(x.ItemId)).ToArray())
            {
                _caInstanceItemRelationService.Delete(costAllocationInstanceItem);
            }

            // Only items flagged as assemblies can own assembly relations, so the relation query
            // is skipped when none are in the batch.
            var assemblyIds = new HashSet<string>(items.Where(x => x.IsAssembly).Select(x => x.Id));

            if (assemblyIds.Any())
            {
                // Delete assembly item relations
                foreach (var relation in _assemblyItemRelationRepository.Get()
                    .Filter(assemblyIds, x => assemblyIds.Contains(x.AssemblyId), x => x, x => assemblyIds.Contains(x.AssemblyId)).ToArray())
                {
                    _assemblyItemRelationRepository.Delete(relation);
                }
            }

            // Items that name a deleted item as their alternative get the reference cleared. Both
            // the navigation and the id are nulled so neither one restores the link.
            var itemsAlternative = Repository.Get()
                .Filter(ids, x => ids.Contains(x.AlternativeItemId), x => x, x => ids.Contains(x.AlternativeItemId))
                .ToArray();

            foreach (var item in itemsAlternative)
            {
                item.AlternativeItem = null;
                item.AlternativeItemId = null;
            }

            if (itemsAlternative.Any())
            {
                // These items go through this class's UpdateMany, so they also pass through the
                // update hook (cost rules included) before the base update saves them.
                UpdateMany(itemsAlternative);
            }
        }

        /// <summary>
        /// The dictionary depends on the batch size: null or empty gives null; one item gives a
        /// single entry for its vendor, or null when that item has no vendor id; larger batches
        /// fetch every vendor's currency in one call. The async client calls are blocked on with
        /// Result.
        /// </summary>
        private Lazy<IReadOnlyDictionary<string, CurrencyProxy>> GetVendorCurrenciesLazy(IReadOnlyCollection<Item> items)
        {
            return new Lazy<IReadOnlyDictionary<string, CurrencyProxy>>(() =>
            {
                switch (items?.Count)
                {
                    case null:
                    case 0:
                        return default;
                    case 1:
                        return items.FirstOrDefault()?.VendorItem?.VendorId == default
                            ? default
                            : new Dictionary<string, CurrencyProxy>
                            {
                                [items.First().VendorItem.VendorId] = MasterDataClient
                                    .GetVendorCurrencyAsync(items?.FirstOrDefault()?.VendorItem?.VendorId).Result
                            };
                    default:
                        return MasterDataClient.GetVendorCurrenciesAsync().Result;
                }
            });
        }

        /// <summary>
        /// Rounds the dispense-unit price derived from PricePerPiece to two decimals, then converts
        /// it into the system currency using the vendor's currency ratios.
        /// </summary>
        private static decimal? CalculateStandardCost(
            Item item,
            Lazy<IReadOnlyDictionary<string, CurrencyProxy>> vendorCurrenciesLazy)
        {
            var price = item.VendorItem?.PricePerPiece != null
                ? Math.Round(item.Units.DispensePrice(item.VendorItem.PricePerPiece.Value), 2)
                : (decimal?)null;

            // A missing or zero price is returned as it is, so currencies are never requested for
            // such items.
            if (price == null || price == 0)
            {
                return price;
            }

            CurrencyProxy _currency = null;
            // The currency stays null when the item has no vendor, when no dictionary was built,
            // or when the vendor has no entry. ToSystem then receives null ratios.
            var currency = item.VendorItem?.VendorId != null && (vendorCurrenciesLazy.Value?.TryGetValue(item.VendorItem.VendorId, out _currency) ?? false)
                ? _currency
                : null;

            return CurrencyConversion.ToSystem(currency?.RatioFrom, currency?.RatioTo, price.Value);
        }

        /// <summary>
        /// Single throws when no item or several items have the id. The loaded navigation is
        /// cleared so that only the new AlternativeItemId is written. The change is saved through
        /// Update, which runs the update hook as well.
        /// </summary>
        public bool UpdateAlternativeItem(string id, string alternativeItemId)
        {
            var item = Get().Single(x => x.Id == id);
            item.AlternativeItem = null;
            item.AlternativeItemId = alternativeItemId;
            return Update(item, id);
        }

        /// <summary>
        /// The repository restores the item and receives the localized "Renewed" text from the
        /// server resources.
        /// </summary>
        public Item Undelete(string id)
        {
            var renewedTranslation = GetSystemSettingsTranslation("Renewed");
            return AdministrationItemRepository.Undelete(id, renewedTranslation);
        }

        private string GetSystemSettingsTranslation(string key)
        {
            // Falls back to en-US when no language is configured. The culture code must be valid
            // for CultureInfo, or the constructor throws.
            var cultureCode = _settingValueService.GetLanguage() ?? "en-US";
            return Eldatix.TorvaNia.AdminPortal.Resources.Resources.ServerResources.ResourceManager.GetString(key, new CultureInfo(cultureCode));
        }

        /// <summary>
        /// Quoted items always allow overstocking without a master-data call. Otherwise the vendor
        /// setting is fetched and blocked on with Result.
        /// </summary>
        public bool IsOverstockingEnabled(string id)
        {
            var item = Repository.Get(id);

            return item?.IsQuoted == true || MasterDataClient.GetVendorIsOverstockAllowedAsync(item?.VendorItem?.VendorId).Result;
        }

        /// <summary>
        /// Seeds demo data. demoEntityIDs maps demo keys to real ids and grows as categories and
        /// items are created, and the later demo data resolves its references through it. It must
        /// also contain a "storageDevice1" entry.
        /// </summary>
        public void CreateDemoItems(IDictionary<string, string> demoEntityIDs)
        {
            // Every category whose id contains "Default" is registered under its name, so demo
            // items can refer to categories by name.
            foreach (var itemCategory in _itemCategoryService.Get().Where(x => x.Id.Contains("Default")).ToArray())
            {
                demoEntityIDs.Add(itemCategory.Name, itemCategory.Id);
            }

            var items = DefaultEntityFactory.CreateDemoItems(demoEntityIDs);
            Helpers.InternalDemoItem demoData = null;
            foreach (var item in items)
            {
                if (!string.IsNullOrEmpty(item.AlternativeItemId))
                {
                    // An alternative item must appear earlier in the list than the item that
                    // refers to it, because its key is added to the map only after its own Add.
                    if (!demoEntityIDs.ContainsKey(item.AlternativeItemId))
                    {
                        throw new Exception($"Demo item ID '{item.AlternativeItemId}' was not found");
                    }

                    item.AlternativeItemId = demoEntityIDs[item.AlternativeItemId];
                }
                // This is the overridden Add, so the demo item also gets its standard cost derived
                // before it is stored.
                Add(item);
                // The item's ExternalId becomes its key, which later demo items and the spare-part
                // pass use to find it.
                demoEntityIDs.Add(item.ExternalId, item.Id);

                demoData = DefaultEntityFactory.GetDemoItemData(item.ExternalId, demoEntityIDs);
                foreach (var translation in demoData.Translations)
                {
                    _itemTranslationService.AddOrUpdate(item.Id, translation.TranslationEntry.CultureCode, translation.TranslationEntry.Translation);
                }
                _documentService.Add(demoData.Document);
                // The document record is added first and its stream is then stored under the same
                // id. Wait blocks until the stream is written.
                _documentStreamService.AddAsync(demoData.Document.Id, demoData.Document, demoData.DocumentStream).Wait();

                _itemDeviceAssignmentService.Add(demoData.DeviceAssignment);

                // Location assignments are attached to the storage device already registered under
                // "storageDevice1".
                _stockLocationService.AddDemoItemLocationAssignments(demoData.LocationAssignments.ToArray(), demoEntityIDs["storageDevice1"]);
            }

            // Spare-part relations are created in a second pass, after every item is in the map,
            // so a relation can point to an item added later in the first loop.
            foreach (var item in items)
            {
                demoData = DefaultEntityFactory.GetDemoItemSparePartData(item.ExternalId, demoEntityIDs);
                foreach (var sparePartRelation in demoData.SparePartRelations)
                {
                    _sparePartRelationService.Add(sparePartRelation);
                }
            }
        }

        /// <summary>
        /// Both filters are optional; null or empty means no filter, and when both are given an
        /// item must match both. The result is built in three queries: the items, their custom
        /// field values and their service calibrations.
        /// </summary>
        public IEnumerable<OrderingItemInfoView> GetOrderingInfo(
            IReadOnlyCollection<string> vendorIds,
            IReadOnlyCollection<string> serviceVendorIds)
        {
            var query = Get();
            if (vendorIds?.Any() == true)
            {
                query = query.Where(x => vendorIds.Contains(x.VendorItem.VendorId));
            }

            if (serviceVendorIds?.Any() == true)
            {
                query = query.Where(x => x.HasServiceCalibration && serviceVendorIds.Contains(x.ServiceCalibration.ServiceVendorId));
            }

            // The projection loads only the columns the view needs and turns nested properties
            // into flat fields. ToArray runs the query once before the related data is fetched.
            var items = query
                .Select(x => new
                {
                    x.InternalId,
                    x.Id,
                    x.Name,
                    x.ExternalId,
                    x.Classification,
                    x.GtcClassification,
                    x.CategoryId,
                    x.IsAssembly,
                    x.Type,
                    x.Status,
                    x.IsQuoted,
                    x.IsSerialized,
                    x.HasServiceCalibration,
                    DispensePackageQuantity = x.PackageQuantity,
                    VendorId = x.VendorItem.VendorId,
                    OrderCode = x.VendorItem.OrderCode,
                    ManufacturerOrderCode = x.ManufacturerItem.OrderCode,
                    BarCode = x.VendorItem.BarCode,
                    x.ManufacturerItem.ManufacturerId,
                    PricePerPiece = x.VendorItem.PricePerPiece,
                    GrossPricePerPiece = x.VendorItem.GrossPricePerPiece,
                    PurchasePackageQuantity = x.VendorItem.PurchasePackageQuantity,
                    x.HasValueAddedServices,
                    VASCode = x.ValueAddedServices.Code,
                    VASTypeCode = x.ValueAddedServices.TypeCode,
                    VASContent = x.ValueAddedServices.Content,
                    DispenseUnit = x.Units.DispenseUnit,
                    DispenseUnitRatio = x.Units.DispenseUnitRatio,
                    PurchaseUnit = x.Units.PurchaseUnit,
                    PurchaseUnitRatio = x.Units.PurchaseUnitRatio
                })
                .ToArray();

            // InternalId is the key that custom field values and calibrations are matched on.
            var itemInternalIds = new HashSet<int>(items.Select(x => x.InternalId));

            // AsNoTracking is used because these rows are only read to build views.
            var itemCustomFieldValues = _customFieldValueRepository.Get()
                .AsNoTracking()
                .Filter(itemInternalIds, x => itemInternalIds.Contains(x.ItemInternalId),
                    x => new {x.ItemInternalId, x.CustomFieldId, x.Value},
                    x => itemInternalIds.Contains(x.ItemInternalId))
                .ToLookup(x => x.ItemInternalId);

            // Only items flagged with a service calibration are queried, which keeps the id set
            // small.
            var itemInternalIdsWithService = new HashSet<int>(items.Where(x => x.HasServiceCalibration).Select(x => x.InternalId));

            var servicedItems = _serviceCalibrationRepository.Get()
                .AsNoTracking()
                .Filter(itemInternalIdsWithService, x => itemInternalIdsWithService.Contains(x.Item.InternalId),
                    x => new { ItemInternalId = x.Item.InternalId, x.Code, x.MinQuantityForService, x.Price},
                    x => itemInternalIdsWithService.Contains(x.ItemInternalId))
                .ToDictionary(x => x.ItemInternalId, x => x);

            return items
                .Select(x =>
                {
                    // An item flagged for calibration but without a calibration record gets null
                    // service fields instead of failing.
                    var serviceCalibration = x.HasServiceCalibration && servicedItems.ContainsKey(x.InternalId)
                        ? servicedItems[x.InternalId] : null;

                    // Items without custom field values get an empty list rather than null.
                    var customFieldValues = itemCustomFieldValues.Contains(x.InternalId)
                        ? itemCustomFieldValues[x.InternalId].Select(c => new CustomFieldValueView
                            {
                                CustomFieldId = c.CustomFieldId,
                                Value = c.Value
                            }).ToList() : new List<CustomFieldValueView>();

                    return new OrderingItemInfoView
                    {
                        Id = x.Id,
                        Name = x.Name,
                        ExternalId = x.ExternalId,
                        Classification = x.Classification.ToString(),
                        GtcClassification = x.GtcClassification,
                        CategoryId = x.CategoryId,
                        IsAssembly = x.IsAssembly,
                        IsDurable = x.Type == ItemType.Durable,
                        IsQuoted = x.IsQuoted,
                        IsReleasedOrPhaseIn = x.Status == ItemStatus.Released || x.Status == ItemStatus.PhaseIn,
                        IsOutgoingOrPhaseOut = x.Status == ItemStatus.Outgoing || x.Status == ItemStatus.PhaseOut,
                        IsSerialized = x.IsSerialized,
                        HasServiceCalibration = x.HasServiceCalibration,
                        DispensePackageQuantity = x.DispensePackageQuantity,
                        VendorId = x.VendorId,
                        OrderCode = x.OrderCode,
                        ManufacturerOrderCode = x.ManufacturerOrderCode,
                        BarCode = x.BarCode,
                        ManufacturerId = x.ManufacturerId,
                        PricePerPiece = x.PricePerPiece,
                        GrossPricePerPiece = x.GrossPricePerPiece,
                        PurchasePackageQuantity = x.PurchasePackageQuantity,
                        ServiceCode = serviceCalibration?.Code,
                        ServicePrice = serviceCalibration?.Price,
                        MinQuantityForService = serviceCalibration?.MinQuantityForService,
                        HasValueAddedServices = x.HasValueAddedServices,
                        VASCode = x.VASCode,
                        VASTypeCode = x.VASTypeCode,
                        VASContent = x.VASContent,
                        DispenseUnit = x.DispenseUnit,
                        DispenseUnitRatio = x.DispenseUnitRatio,
                        PurchaseUnit = x.PurchaseUnit,
                        PurchaseUnitRatio = x.PurchaseUnitRatio,
                        CustomFieldValues = customFieldValues
                    };
                })
                .ToArray();
        }
    }
}
