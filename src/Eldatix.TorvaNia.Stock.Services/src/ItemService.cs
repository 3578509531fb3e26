/*
 * Persists items by wrapping the base entity add, update and delete with item-specific steps
 * before and after each base call. Adding fills missing nested objects and defaults, gives ids
 * from a batch reserved in the repository, and detaches notifications and unsaved custom field
 * values; these are saved once the base add has run. Updating compares each incoming item with its
 * stored copy to find removed barcodes, changed types and changed service calibration settings.
 * After the base update it adjusts device assignments, serialized instances, barcode codes, custom
 * field values and notifications to match. Deleting removes dependent rows first, then deletes the
 * items and queues a DeleteItems task. GetItemsFromCategory expands a category into its whole
 * subtree and narrows the result with an ItemFilter.
 */
using Eldatix.TorvaNia.Application.Insights;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Resources;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Extensions;
using Eldatix.TorvaNia.Tasks.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using ItemType = Eldatix.TorvaNia.Stock.Lookups.ItemType;
using ItemStatus = Eldatix.TorvaNia.Stock.Lookups.ItemStatus;

namespace Eldatix.TorvaNia.Stock.Services
{
    /// <summary>
    /// Protected dependencies let subclasses reach the same repositories and services used by the
    /// add, update and delete hooks below.
    /// </summary>
    public class ItemService : StockEntityService<Item>, IItemService
    {
        protected readonly IItemCategoryService _itemCategoryService;
        private readonly IItemNotificationService _itemNotificationService;
        private readonly ITasksService _tasksService;
        protected readonly ISparePartRelationService _sparePartRelationService;
        protected readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        protected readonly IItemCustomFieldValueRepository _customFieldValueRepository;
        private readonly ICustomFieldRepository _customFieldRepository;
        protected readonly IDocumentService _documentService;
        private readonly ICodeEntityService _codeEntityService;

        /// <summary>
        /// Depends on the base Repository still being the IItemRepository handed to the
        /// constructor; any other repository type would make the cast throw.
        /// </summary>
        protected IItemRepository ItemRepository
        {
            get
            {
                return (IItemRepository)Repository;
            }
        }

        /// <summary>
        /// The copier is rebuilt with a recursion depth of at least 1, so a configured depth of 0
        /// becomes 1 while the CopyNullValues setting is kept.
        /// </summary>
        public ItemService(IItemRepository repository,
            ISerializedItemInstanceRepository serializedItemInstanceRepository,
            IItemDeviceAssignmentRepository itemDeviceAssignmentRepository,
            ICustomFieldRepository customFieldRepository,
            IItemCustomFieldValueRepository customFieldValueRepository,
            IItemCategoryService itemCategoryService,
            ITasksService tasksService,
            ISparePartRelationService sparePartRelationService,
            ObjectCopier copier,
            IItemNotificationService itemNotificationService,
            IDocumentService documentService,
            ICodeEntityService codeEntityService) :
            base(
                repository,
                new ObjectCopier(copier.CopyNullValues, Math.Max(1, copier.MaximalRecursionDepth)),
                null)
        {
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _customFieldRepository = customFieldRepository;
            _customFieldValueRepository = customFieldValueRepository;
            _itemCategoryService = itemCategoryService;
            _tasksService = tasksService;
            _sparePartRelationService = sparePartRelationService;
            _itemNotificationService = itemNotificationService;
            _documentService = documentService;
            _codeEntityService = codeEntityService;
        }

        /// <summary>
        /// Batch and single adds share one path, so defaults, id assignment, notifications and
        /// custom fields are handled the same way for both.
        /// </summary>
        public override void AddMany(IReadOnlyCollection<Item> entities)
        {
            OnAddMany(entities, base.AddMany);
        }

        public override void Add(Item item)
        {
            // The lambda ignores its collection argument and calls the single-item base Add on the
            // same item that OnAddMany has already prepared.
            OnAddMany(new[] { item }, _ => base.Add(item));
        }

        /// <summary>
        /// Prepares every item, runs the supplied base add once, then saves the side data that had
        /// been taken off the items. A null or empty collection returns before addAction, so
        /// nothing reaches the base.
        /// </summary>
        private void OnAddMany(IReadOnlyCollection<Item> entities, Action<IReadOnlyCollection<Item>> addAction)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            var itemNotifications = new Dictionary<string, ItemNotification>();
            // Reserves one id per entity. Each item takes at most one id from the queue, so
            // Dequeue cannot run dry; ids left over from items that brought their own plain id are
            // not used.
            var idsQueue = new Queue<string>(Repository.GetIds(entities.Count));
            var customFieldIdDictionary = _customFieldRepository.Get()
                .Where(x => x.Entity == CustomFieldEntity.Item)
                .Select(x => new { x.Id, x.InternalId })
                .ToDictionary(x => x.Id, y => y.InternalId);

            // Runs on each item before the base add. It completes the object graph so later code
            // can read nested properties without null checks.
            void BeforeAdd(Item item)
            {
                const int retailItemUsageCost = 100;
                // An empty id takes the next reserved id. An id containing the #ID# placeholder
                // has it replaced, so "PRE-#ID#" with reserved id "42" becomes "PRE-42". Any other
                // id is kept as given.
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = idsQueue.Dequeue();
                }
                else if (item.Id.Contains("#ID#"))
                {
                    item.Id = item.Id.Replace("#ID#", idsQueue.Dequeue());
                }

                ItemNotification itemNotification;
                item.UsageCost = item.UsageCost ?? new UsageCost();
                item.UsageCost.TimePeriod = item.UsageCost?.TimePeriod ?? new Domain.Model.TimePeriod();
                item.LoanTime = item.LoanTime ?? new LoanTime();
                item.LoanTime.MaxAllowedTime = item.LoanTime.MaxAllowedTime ?? new Domain.Model.TimePeriod();
                item.LoanTime.TimePeriodForTriggeringAutoScrap = item.LoanTime.TimePeriodForTriggeringAutoScrap ?? new Domain.Model.TimePeriod();
                item.ManufacturerItem = item.ManufacturerItem ?? new ManufacturerItem();
                item.VendorItem = item.VendorItem ?? new VendorItem();
                item.Units = item.Units ?? new Domain.Model.QuantityUnits();
                item.VendorItem.PackageDimension = item.VendorItem.PackageDimension ?? new Dimension();
                item.VendorItem.LeadTime = item.VendorItem.LeadTime ?? new Domain.Model.TimePeriod();
                item.ItemQuantityPreferences = item.ItemQuantityPreferences ?? new List<ItemDeviceAssignment>();
                item.ItemQuantitySettings = item.ItemQuantitySettings ?? new List<ItemLocationAssignment>();
                item.SerializedItems = item.SerializedItems ?? new List<SerializedItemInstance>();
                item.SpareParts = item.SpareParts ?? new List<SparePartRelation>();
                item.MainParts = item.MainParts ?? new List<SparePartRelation>();
                item.Translations = item.Translations ?? new List<ItemTranslation>();
                // A Classification of 0 is treated as unset and becomes ERPItem.
                item.Classification = item.Classification == 0 ? ItemClassification.ERPItem : item.Classification;
                item.ValueAddedServices = item.ValueAddedServices ?? new ValueAddedServices();
                item.StandardCost = item.StandardCost ?? 0;
                item.CriticalLevel = item.CriticalLevel ?? 100;

                // Retail items always get the fixed usage cost of 100 with an Empty structure, and
                // this overrides whatever the caller sent.
                if (item.Type == ItemType.Retail)
                {
                    item.UsageCost.Structure = UsageCostStructure.Empty;
                    item.UsageCost.Cost = retailItemUsageCost;
                }

                // SingleOrDefault throws if an item carries more than one notification. The
                // notification is taken off the item so the base add does not store it, and it is
                // kept under the item's final id.
                itemNotification = item.ItemNotification?.SingleOrDefault();
                item.ItemNotification = null;
                // Dictionary.Add throws if two items in the batch end up with the same id, and
                // this happens before anything is persisted.
                itemNotifications.Add(item.Id, itemNotification);

                SetUomDefaults(item);
                CreateServiceCalibrationIfNotExist(item, null);
            }

            // Looks up the notification by item.Id, so the id must not change during the base add.
            // An item that had no notification still has an entry whose value is null.
            void AfterAdd(Item item)
            {
                if (itemNotifications.TryGetValue(item.Id, out var itemNotification))
                {
                    _itemNotificationService.AddOrUpdateSingleItemNotification(itemNotification, item.Id);
                }
            }

            foreach (var item in entities)
            {
                BeforeAdd(item);
            }

            // Has to run after BeforeAdd, because values without an ItemId take the item's final
            // id. It also removes unsaved values from the items, so the base add does not persist
            // them through the item.
            var customFiledValues = CollectCustomFieldValues(entities);

            addAction.Invoke(entities);

            foreach (var item in entities)
            {
                AfterAdd(item);
            }

            // With no existing values passed, every non-blank collected value is added. The item
            // dictionary supplies InternalId and the Item object for linking.
            AddOrUpdateCustomFieldValues(customFiledValues, null, entities.ToDictionary(x => x.Id));
        }

        public override void UpdateMany(IReadOnlyCollection<Item> entities)
        {
            OnUpdateMany(entities, base.UpdateMany);
        }

        /// <summary>
        /// Always returns true; whatever the base Update returns is discarded inside the lambda.
        /// </summary>
        public override bool Update(Item item, string id)
        {
            OnUpdateMany(new[] { item }, _ => base.Update(item, id));
            return true;
        }

        /// <summary>
        /// Works in three phases: compare each incoming item with its stored copy and normalise it,
        /// run the base update, then fix related records using the change sets gathered in the
        /// first phase.
        /// </summary>
        private void OnUpdateMany(IReadOnlyCollection<Item> items, Action<IReadOnlyCollection<Item>> updateAction)
        {

            // Unlike the add path, a null or empty collection is still passed on to updateAction.
            if (items == null || !items.Any())
            {
                updateAction(items);
                return;
            }

            var itemsWithBarCodeRemoved = new HashSet<string>();
            var itemsWithChangedType = new HashSet<string>();
            var itemsWithChangedServiceCalibration = new HashSet<string>();
            var itemNotifications = new Dictionary<string, ItemNotification>();

            // Collects the incoming custom field values before the base update and removes the
            // unsaved ones from the items.
            var deletingCustomFieldValues = CollectCustomFieldValues(items);
            var itemIds = items.Select(x => x.Id).Distinct().ToArray();
            // Stored values are loaded before the update. AddOrUpdateCustomFieldValues later uses
            // them to decide between update, add and delete.
            var existingCustomeFieldValues = _customFieldValueRepository.Get().Where(x => itemIds.Contains(x.ItemId)).ToList();
            var existingItemsCache = new Dictionary<string, Item>();

            foreach (var item in items)
            {
                const int retailItemUsageCost = 100;
                var itemDB = ItemRepository.Find(item.Id);
                // Caches the stored item by id for the custom field step. A duplicate id in the
                // batch makes Dictionary.Add throw.
                existingItemsCache.Add(itemDB.Id, itemDB);

                // A barcode counts as removed only when the incoming one is empty and the stored
                // one is not. Those items lose their barcode code records after the update.
                if (string.IsNullOrEmpty(item.VendorItem?.BarCode))
                {
                    if (!string.IsNullOrEmpty(itemDB.VendorItem?.BarCode))
                    {
                        itemsWithBarCodeRemoved.Add(item.Id);
                    }
                }

                if (item.Type != itemDB.Type)
                    itemsWithChangedType.Add(item.Id);

                // Only serialized items with service calibration are checked. Either side may be
                // null: a stored item with no calibration, compared with an incoming
                // NumberOfTimesUsed of 0, counts as changed because null differs from 0.
                if (item.HasServiceCalibration && item.IsSerialized &&
                    (itemDB.ServiceCalibration?.NumberOfTimesUsed != item.ServiceCalibration?.NumberOfTimesUsed
                     || itemDB.ServiceCalibration?.TimePicked?.Weeks != item.ServiceCalibration?.TimePicked?.Weeks
                     || itemDB.ServiceCalibration?.TimePicked?.Days != item.ServiceCalibration?.TimePicked?.Days
                     || itemDB.ServiceCalibration?.TimePicked?.Hours != item.ServiceCalibration?.TimePicked?.Hours))
                {
                    itemsWithChangedServiceCalibration.Add(item.Id);
                }

                // Only a notification whose InternalId is 0 is taken off the item and added after
                // the update. A notification with a nonzero InternalId stays on the item for the
                // base update, and a missing one gives a null InternalId, which skips this block.
                var itemNotification = item.ItemNotification?.SingleOrDefault();
                if (itemNotification?.InternalId == 0)
                {
                    item.ItemNotification = null;
                    itemNotifications.Add(item.Id, itemNotification);
                }

                SetUomDefaults(item);
                // The helper gives a fresh Guid when the incoming calibration has no id; the
                // stored calibration's id then overwrites it, so the calibration keeps its
                // identity across updates.
                CreateServiceCalibrationIfNotExist(item, itemDB);
                if (itemDB.ServiceCalibration != null)
                    item.ServiceCalibration.Id = itemDB.ServiceCalibration.Id;
                item.Classification = item.Classification == 0 ? ItemClassification.ERPItem : item.Classification;
                // For retail items the whole usage cost is replaced, not merged, so incoming cost
                // details are dropped.
                if (item.Type == ItemType.Retail)
                {
                    item.UsageCost = new UsageCost
                    {
                        TimePeriod = new Domain.Model.TimePeriod(),
                        Structure = UsageCostStructure.Empty,
                        Cost = retailItemUsageCost
                    };
                }

                if (item.UsageCost != null && item.UsageCost.TimePeriod == null)
                    item.UsageCost.TimePeriod = itemDB.UsageCost?.TimePeriod;

                // Falls back from incoming to stored to a default: an incoming null with a stored
                // 5 gives 5, and null on both sides gives 0.
                item.StandardCost = item.StandardCost ?? itemDB.StandardCost ?? 0;
                item.CriticalLevel = item.CriticalLevel ?? itemDB.CriticalLevel ?? 100;
                // Source always comes from the stored item, so callers cannot change it through an
                // update.
                item.Source = itemDB.Source;
            }

            updateAction(items);

            var itemsDict = items.ToDictionary(x => x.Id);

            // Update changed item type for preferences
            if (itemsWithChangedType.Any())
            {
                // Loads the device assignments of the items whose type changed.
                var itemDeviceAssignment = _itemDeviceAssignmentRepository.Get().Filter(itemsWithChangedType,
                    x => itemsWithChangedType.Contains(x.ItemId),
                    x => x,
                    x => itemsWithChangedType.Contains(x.ItemId))
                    .ToDictionary(x => x.Id);
                // Iterates over a copy because unchanged entries are removed from the dictionary
                // inside the loop.
                foreach (var ida in itemDeviceAssignment.ToArray())
                {
                    var oldValue = ida.Value.MinQuantity;
                    // A retail item gets a null MinQuantity; any other type turns null into 0. For
                    // example, switching to a non-retail type with a MinQuantity of 5 leaves 5, so
                    // that assignment is dropped and not saved.
                    ida.Value.MinQuantity = itemsDict[ida.Value.ItemId].Type != ItemType.Retail ? ida.Value.MinQuantity ?? 0 : (int?)null;
                    if (oldValue == ida.Value.MinQuantity)
                    {
                        itemDeviceAssignment.Remove(ida.Key);
                    }
                }
                foreach (var ida in itemDeviceAssignment)
                {
                    _itemDeviceAssignmentRepository.Update(ida.Value, ida.Key);
                }
            }

            // Update changed serviceCalibration to serialized
            if (itemsWithChangedServiceCalibration.Any())
            {
                // Instances already in NeedsService, Lost or Returned are left out. Of the rest,
                // those for which ShouldLockSerializedItemInstance returns true against the
                // updated item move to NeedsService and are saved; the others are dropped from the
                // dictionary.
                var serializedItemInstances = _serializedItemInstanceRepository.Get()
                    .Where(i => i.InstanceStatus != SerializedInstanceStatus.NeedsService &&
                                i.InstanceStatus != SerializedInstanceStatus.Lost &&
                                i.InstanceStatus != SerializedInstanceStatus.Returned)
                    .Filter(itemsWithChangedServiceCalibration,
                        x => itemsWithChangedServiceCalibration.Contains(x.ItemId),
                        x => x,
                        x => itemsWithChangedServiceCalibration.Contains(x.ItemId))
                    .ToDictionary(x => x.Id);
                foreach (var sii in serializedItemInstances.ToArray())
                {
                    if (sii.Value.ShouldLockSerializedItemInstance(itemsDict[sii.Value.ItemId]))
                        sii.Value.InstanceStatus = SerializedInstanceStatus.NeedsService;
                    else
                        serializedItemInstances.Remove(sii.Key);
                }
                foreach (var sii in serializedItemInstances)
                {
                    _serializedItemInstanceRepository.Update(sii.Value, sii.Key);
                }
            }

            if (itemsWithBarCodeRemoved.Any())
            {
                // Only codes with EntityType "Item" and the BarCode code type are deleted. The
                // array is built before deleting, so the query is not enumerated while records are
                // removed.
                var codes = _codeEntityService.Get().Where(x => x.EntityType == "Item" && x.CodeType == Lookups.CodeType.BarCode)
                    .Filter(itemsWithBarCodeRemoved,
                    x => itemsWithBarCodeRemoved.Contains(x.EntityId),
                    x => x,
                    x => itemsWithBarCodeRemoved.Contains(x.EntityId))
                    .ToArray();

                foreach (var code in codes)
                {
                    _codeEntityService.Delete(code);
                }

            }
            // Matches on CustomFieldId and ItemId. Changed values are updated, new ones are added,
            // and stored values left unmatched are deleted, which includes values the caller left
            // out or sent blank.
            AddOrUpdateCustomFieldValues(deletingCustomFieldValues, existingCustomeFieldValues, existingItemsCache);

            // Notifications are saved last, after the item and its related records have been
            // updated.
            foreach (var item in items)
            {
                ItemNotification itemNotification;
                if (itemNotifications.TryGetValue(item.Id, out itemNotification))
                {
                    _itemNotificationService.AddOrUpdateSingleItemNotification(itemNotification, item.Id);
                }
            }
        }

        /// <summary>
        /// Gives values without an ItemId the owning item's id and copies the values of field ids
        /// "1", "2" and "3" into CustomField1 to CustomField3. The returned list includes values
        /// that are not yet persisted, while the items keep only the persisted ones.
        /// </summary>
        private List<ItemCustomFieldValue> CollectCustomFieldValues(IReadOnlyCollection<Item> items)
        {
            var allCustomFiledValues = new List<ItemCustomFieldValue>();
            foreach (var item in items)
            {
                if (item.CustomFieldValues != null && item.CustomFieldValues.Any())
                {
                    foreach (var customField in item.CustomFieldValues)
                    {
                        customField.ItemId = string.IsNullOrEmpty(customField.ItemId) ? item.Id : customField.ItemId;
                        switch (customField.CustomFieldId)
                        {
                            case "1": item.CustomField1 = customField.Value; break;
                            case "2": item.CustomField2 = customField.Value; break;
                            case "3": item.CustomField3 = customField.Value; break;
                        }
                    }
                    // Added before the removal below, so the returned list still holds the new
                    // values that the item no longer carries.
                    allCustomFiledValues.AddRange(item.CustomFieldValues);

                    // Remove the custom field values without CustomFieldInternalId set
                    foreach (var value in item.CustomFieldValues.Where(x => x.InternalId <= 0).ToArray())
                        item.CustomFieldValues.Remove(value);
                }

                // An emptied collection is set to null; a collection that was already null stays
                // null.
                if (item.CustomFieldValues?.Count() == 0)
                {
                    item.CustomFieldValues = null;
                }
            }

            return allCustomFiledValues;
        }

        /// <summary>
        /// A blank incoming value is skipped, so the stored value it would have matched stays in
        /// the existing list and is deleted at the end. The method removes entries from
        /// existingCustomFieldValues, so the caller's list is changed.
        /// </summary>
        private void AddOrUpdateCustomFieldValues(ICollection<ItemCustomFieldValue> customFieldValues, ICollection<ItemCustomFieldValue> existingCustomFieldValues, IDictionary<string, Item> items)
        {
            if (customFieldValues != null && customFieldValues.Any())
            {
                foreach (var value in customFieldValues)
                {
                    if (!string.IsNullOrWhiteSpace(value.Value))
                    {
                        var existingFieldValue = existingCustomFieldValues?.FirstOrDefault(x => x.CustomFieldId == value.CustomFieldId && x.ItemId == value.ItemId);
                        if (existingFieldValue != null)
                        {
                            if (existingFieldValue.Value != value.Value)
                            {
                                existingFieldValue.Value = value.Value;
                                _customFieldValueRepository.Update(existingFieldValue, existingFieldValue.Id);
                            }
                            existingCustomFieldValues.Remove(existingFieldValue);
                        }
                        else
                        {
                            // Throws KeyNotFoundException if the value's ItemId is not a key in
                            // items, for example a preset ItemId of an item outside the batch.
                            value.ItemInternalId = items[value.ItemId].InternalId;
                            // When the item has no InternalId yet, the value also carries the Item
                            // object itself.
                            if (value.ItemInternalId <= 0)
                                value.Item = value.Item ?? items[value.ItemId];
                            _customFieldValueRepository.Add(value);
                        }
                    }
                }
            }
            // On the add path this collection is null, so nothing is deleted there.
            if(existingCustomFieldValues != null)
            {
                foreach (var delteValue in existingCustomFieldValues)
                {
                    _customFieldValueRepository.Delete(delteValue);
                }
            }
        }

        /// <summary>
        /// Dependent records are removed before the base delete. The task payload is the distinct
        /// ids joined by "|", such as "A|B", and is created for the current principal's user and
        /// customer.
        /// </summary>
        public override void DeleteMany(IReadOnlyCollection<Item> entities)
        {
            OnDeleteMany(entities);

            base.DeleteMany(entities);

            var userName = Thread.CurrentPrincipal.GetUserName();
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            var ids = new HashSet<string>(entities.Select(x => x.Id));

            _tasksService.CreateTask(RunnableTasks.DeleteItems.ToString(), string.Join("|", ids), userName, customerId, null);
        }

        /// <summary>
        /// Returns false without any cleanup when the id is not found. Whatever base.Delete returns
        /// is ignored, and the task payload is just this one id.
        /// </summary>
        public override bool Delete(string id)
        {
            var entity = Repository.Get(id);
            if (entity == null) return false;
            OnDeleteMany(new[] { entity });

            base.Delete(entity);

            var userName = Thread.CurrentPrincipal.GetUserName();
            var customerId = Thread.CurrentPrincipal.GetCustomerId();
            _tasksService.CreateTask(RunnableTasks.DeleteItems.ToString(), id, userName, customerId, null);

            return true;
        }

        /// <summary>
        /// Removes spare part relations where the item is either the main part or the spare part,
        /// then documents, serialized instances, notifications, barcode codes and custom field
        /// values. Each query is turned into an array before its records are deleted.
        /// </summary>
        private void OnDeleteMany(IReadOnlyCollection<Item> entities)
        {
            if (entities == null || !entities.Any())
            {
                return;
            }

            var ids = new HashSet<string>(entities.Select(x => x.Id));
            foreach (var rel in _sparePartRelationService.Get()
                .Filter(ids,
                    x => ids.Contains(x.ItemId) || ids.Contains(x.SparePartId),
                    x => x,
                    x => ids.Contains(x.ItemId) || ids.Contains(x.SparePartId))
                    .ToArray())
            {
                _sparePartRelationService.Delete(rel);
            }

            foreach (var rel in _documentService.Get()
                .Filter(ids,
                    x => ids.Contains(x.ItemId),
                    x => x,
                    x => ids.Contains(x.ItemId))
                    .ToArray())
            {
                _documentService.Delete(rel);
            }

            // Serialized instances are looked up only for items flagged IsSerialized, and the
            // query is skipped when there are none.
            var serializedItemIds = new HashSet<string>(entities.Where(x => x.IsSerialized).Select(x => x.Id));
            if (serializedItemIds.Any())
            {
                foreach (var instance in _serializedItemInstanceRepository.Get()
                    .Filter(serializedItemIds,
                        x => serializedItemIds.Contains(x.ItemId),
                        x => x,
                        x => serializedItemIds.Contains(x.ItemId))
                        .ToArray())
                {
                    _serializedItemInstanceRepository.Delete(instance);
                }
            }

            foreach (var rel in _itemNotificationService.Get()
                .Filter(ids,
                    x => ids.Contains(x.ItemId),
                    x => x,
                    x => ids.Contains(x.ItemId))
                    .ToArray())
            {
                _itemNotificationService.Delete(rel);
            }

            foreach (var codes in _codeEntityService.Get().Where(x => x.EntityType == "Item" && x.CodeType == Lookups.CodeType.BarCode)
                .Filter(ids,
                    x => ids.Contains(x.EntityId),
                    x => x,
                    x => ids.Contains(x.EntityId))
                    .ToArray())
            {
                _codeEntityService.Delete(codes);
            }

            foreach (ItemCustomFieldValue deleteValue in _customFieldValueRepository.Get()
                .Filter(ids,
                    x => ids.Contains(x.ItemId),
                    x => x,
                    x => ids.Contains(x.ItemId))
                    .ToArray())
            {
                _customFieldValueRepository.Delete(deleteValue);
            }
        }

        /// <summary>
        /// A null filter returns every item with no filtering applied.
        /// </summary>
        public IQueryable<Item> GetItemsFromCategory(ItemFilter filter)
        {
            if (filter == null)
            {
                return Get();
            }

            // No category, or more than one, means no category restriction; an empty string
            // selects uncategorized items.
            var itemCategoryId = filter.Categories?.Length == 1 ? filter.Categories[0] : null;
            if (itemCategoryId == null)
            {
                return ApplyFilters(Get(), filter);
            }

            if (itemCategoryId == string.Empty)
            {
                return ApplyFilters(Get().Where(x => x.CategoryId == null || x.CategoryId == ""), filter);
            }

            var ids = new HashSet<string>();
            // SingleOrDefault throws if two categories share the id. An unknown id leaves the id
            // set empty, so the query returns no items.
            var category = _itemCategoryService.Get().SingleOrDefault(itemCategory => itemCategory.Id == itemCategoryId);
            if (category != null)
            {
                // The set holds the category and all of its descendants, so items in subcategories
                // match as well.
                ids = new HashSet<string>(GetCategoryIds(category));
            }

            return ApplyFilters(Get().Where(item => ids.Contains(item.CategoryId)), filter);
        }

        /// <summary>
        /// Each condition that is set narrows the query with another Where clause, so all of them
        /// must hold together. A null filter returns the query unchanged.
        /// </summary>
        private static IQueryable<Item> ApplyFilters(IQueryable<Item> items, ItemFilter filter)
        {
            var isDefinedImported = filter?.IsFromExternalSource ?? false;
            // Draft is taken out of the caller's ItemStatuses array, which changes the filter
            // object, and is handled through the isDefined flag. Statuses [X, Draft] become [X]
            // plus locally created drafts, meaning Source is null or below External.
            var isDefined = filter?.ItemStatuses?.Contains(ItemStatus.Draft) ?? false;
            if (isDefined)
            {
                filter.ItemStatuses = filter.ItemStatuses.Except(new[] { ItemStatus.Draft }).ToArray();
            }
            if (filter?.IsInDevice != null)
            {
                // True keeps items with at least one device preference; false keeps items with
                // none.
                items = items.Where(i => ((filter.IsInDevice == true) && (i.ItemQuantityPreferences.Count > 0)) ||
                                         ((filter.IsInDevice == false) && (i.ItemQuantityPreferences.Count == 0)));
            }
            // An empty but non-null Devices array together with IsConsignment matches neither of
            // the first two branches, and Any is false in the third, so no device or consignment
            // condition is applied.
            if (filter?.Devices?.Any() == true && filter.IsConsignment != null)
            {
                items = items.Where(i => i.ItemQuantityPreferences.Any(x => filter.Devices.Contains(x.DeviceId) && x.IsConsignment == filter.IsConsignment));
            }
            else if (filter?.Devices == null && filter?.IsConsignment != null)
            {
                items = items.Where(i => i.ItemQuantityPreferences.Any(x => x.IsConsignment == filter.IsConsignment));
            }
            else if (filter?.Devices?.Any() == true)
            {
                items = items.Where(i => i.ItemQuantityPreferences.Any(x => filter.Devices.Contains(x.DeviceId)));
            }

            if (filter?.Vendors?.Any() == true)
            {
                items = items.Where(i => filter.Vendors.Contains(i.VendorItem.VendorId));
            }

            if (filter?.ServiceVendors?.Any() == true)
            {
                items = items.Where(i => filter.ServiceVendors.Contains(i.ServiceCalibration.ServiceVendorId));
            }

            if (filter?.Manufacturers?.Any() == true)
            {
                items = items.Where(i => filter.Manufacturers.Contains(i.ManufacturerItem.ManufacturerId));
            }

            if (filter?.ItemTypes?.Any() == true)
            {
                items = items.Where(i => filter.ItemTypes.Contains(i.Type));
            }

            // Applied when statuses remain or either draft flag is set. The filter is non-null
            // whenever this is reached, because each condition is false for a null filter.
            if (filter?.ItemStatuses?.Any() == true || isDefined || isDefinedImported)
            {
                var itemStatuses = filter.ItemStatuses?.ToArray() ?? new ItemStatus[0];
                items = items.Where(i => itemStatuses.Contains(i.Status) || /* Draft Workaround */
                (isDefined && i.Status == ItemStatus.Draft && (i.Source == null || i.Source < ItemSource.External)) || /* Local created Draft Items */
                (isDefinedImported && i.Status == ItemStatus.Draft && i.Source >= ItemSource.External)); /* Imported Draft Items */
            }

            if (filter?.ItemClassifications?.Any() == true)
            {
                items = items.Where(i => filter.ItemClassifications.Contains(i.Classification));
            }

            if (filter?.GtcClassifications?.Any() == true)
            {
                items = items.Where(i => filter.GtcClassifications.Contains(i.GtcClassification));
            }

            if (filter?.IsQuoted != null)
            {
                items = items.Where(i => i.IsQuoted == filter.IsQuoted);
            }

            if (filter?.IsSerialized != null)
            {
                items = items.Where(i => i.IsSerialized == filter.IsSerialized);
            }

            if (filter?.IsServiced != null)
            {
                items = items.Where(i => i.HasServiceCalibration == filter.IsServiced);
            }

            if (filter?.IsAssembly != null)
            {
                items = items.Where(i => i.IsAssembly == filter.IsAssembly);
            }

            if (filter?.HasLotNumbersTracking != null)
            {
                items = items.Where(i => i.HasLotNumbersTracking == filter.HasLotNumbersTracking);
            }

            if (filter?.ExcludedItemIds?.Any() == true)
            {
                items = items.Where(i => !filter.ExcludedItemIds.Contains(i.Id));
            }

            // When AllExceptSerialized is among the rules, items with a serialized instance in
            // NeedsService also match, even without a matching location rule.
            if (filter?.Rules?.Any(x => x == LocationAssignmentRule.AllExceptSerialized) == true)
            {
                items = items.Where(i =>
                i.ItemQuantitySettings.Any(x => filter.Rules.Contains(x.Rule)) ||
                i.SerializedItems.Any(x => x.InstanceStatus == SerializedInstanceStatus.NeedsService));
            }
            else if (filter?.Rules?.Any() == true)
            {
                items = items.Where(i => i.ItemQuantitySettings.Any(x => filter.Rules.Contains(x.Rule)));
            }

            return items;
        }

        /// <summary>
        /// Makes sure the calibration and its nested objects exist. Retail items get a null
        /// RestockFromServiceAs. Other items keep the incoming value if it is a defined enum
        /// member, otherwise take the stored value, otherwise Undefined; an undefined numeric value
        /// such as 99 falls back to the stored one.
        /// </summary>
        private static void CreateServiceCalibrationIfNotExist(Item item, Item existing)
        {
            item.ServiceCalibration = item.ServiceCalibration ?? new ServiceCalibration();

            item.ServiceCalibration.TimeInterval = item.ServiceCalibration.TimeInterval ?? new TimeSpecification();
            item.ServiceCalibration.TimeAfterFirstUse = item.ServiceCalibration.TimeAfterFirstUse ?? new Domain.Model.TimePeriod();
            item.ServiceCalibration.LeadTime = item.ServiceCalibration.LeadTime ?? new Domain.Model.TimePeriod();
            item.ServiceCalibration.TimePicked = item.ServiceCalibration.TimePicked ?? new TimeSpecification();
            item.ServiceCalibration.ToolLife = item.ServiceCalibration.ToolLife ?? new ToolLifeDefinition();

            item.ServiceCalibration.RestockFromServiceAs = item.Type != ItemType.Retail ?
                (item.ServiceCalibration?.RestockFromServiceAs != null && Enum.IsDefined(typeof(RestockFromService), item.ServiceCalibration.RestockFromServiceAs)
                    ? item.ServiceCalibration.RestockFromServiceAs
                    : existing?.ServiceCalibration?.RestockFromServiceAs ?? RestockFromService.Undefined) :
                (RestockFromService?)null;

            if (string.IsNullOrEmpty(item.ServiceCalibration.Id))
            {
                item.ServiceCalibration.Id = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Assemblies and items without units are skipped. A missing dispense or purchase ratio
        /// defaults to 1.
        /// </summary>
        private void SetUomDefaults(Item item)
        {
            if (item.IsAssembly || item.Units == null)
            {
                return;
            }

            item.Units.DispenseUnitRatio = item.Units.DispenseUnitRatio ?? 1;
            item.Units.PurchaseUnitRatio = item.Units.PurchaseUnitRatio ?? 1;
        }

        /// <summary>
        /// Lists ids depth-first with each parent before its children: A with children B and C,
        /// where B has child D, gives A, B, D, C.
        /// </summary>
        private static IEnumerable<string> GetCategoryIds(ItemCategory category)
        {
            return new[] { category.Id }.Concat(category.Children.SelectMany(GetCategoryIds));
        }
    }
}
