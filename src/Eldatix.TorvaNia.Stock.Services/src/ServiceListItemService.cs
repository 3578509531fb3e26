/*
 * Builds read-only views of service list items and deletes service list items together with their
 * history records. The order-id overload reads item rows from the database, while the other
 * overload builds views from client-supplied items; both add item data, a localized description
 * (current locale first, then "Default") and custom field values, using queries limited to the
 * items involved. Scrap, goods-received and notification hooks forward to base overloads along
 * with the item's service list. Deleting removes histories first, may return the serialized
 * instance to Available, then calls the base delete; daily-use handling reuses that delete path
 * for matching rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Item = Eldatix.TorvaNia.Stock.Item;

namespace Eldatix.TorvaNia.Stock.Services
{
    public class ServiceListItemService : ServiceListItemServiceBase<ServiceListItem, ServiceListItemHistory>,
        IServiceListItemService
    {
        /// <summary>
        /// Looks up serialized instances by item id and serial number, to change their status or
        /// read their lot number.
        /// </summary>
        private readonly ISerializedItemInstanceService _serializedItemInstanceService;

        /// <summary>
        /// Source of per-culture item descriptions for both view builders.
        /// </summary>
        private readonly IItemTranslationRepository _itemTranslationRepository;
        /// <summary>
        /// Source of custom field values, grouped per item in the views.
        /// </summary>
        private readonly IItemCustomFieldValueRepository _customFieldValueRepository;

        /// <summary>
        /// Most dependencies go to the base class; only the three stored here are used directly by
        /// this class.
        /// </summary>
        public ServiceListItemService(IServiceListItemRepository repository,
            IItemRepository itemRepository,
            IServiceListItemHistoryService listItemHistoryService,
            IGoodsReceivedEventService goodsReceivedService,
            IScrapOrderQuantityEventService scrapOrderQtyService,
            ISerializedItemInstanceService serializedItemInstanceService,
            ICustomFieldService customFieldService,
            IItemTranslationRepository itemTranslationRepository,
            IItemCustomFieldValueRepository customFieldValueRepository,
            IMasterDataClientFactory masterDataClientFactory,
            IPurchaseClientFactory purchaseClientFactory,
            IGeneralSettingsService generalSettings,
            ObjectCopier copier) : base(repository, itemRepository, listItemHistoryService, goodsReceivedService,
            scrapOrderQtyService,
            masterDataClientFactory, purchaseClientFactory, generalSettings, customFieldService, copier)
        {
            _serializedItemInstanceService = serializedItemInstanceService;
            _itemTranslationRepository = itemTranslationRepository;
            _customFieldValueRepository = customFieldValueRepository;
        }

        public IQueryable<InternalServiceListItemView> GetViewsAsync(string orderId)
        {
            // Runs the query at once through ToArray, so the later loop fills in descriptions and
            // custom fields in memory. Null counts count as 0: with total 5, picked 3, restocked 1
            // and scrapped null, QuantityForService is 5-3=2 and QuantityAtService is 3-1-0=2.
            var views = Repository
                .Get()
                .Where(x => x.ServiceListId == orderId)
                .Select(x => new InternalServiceListItemView()
                {
                    Id = x.Id,
                    ExpectedDate = x.ExpectedDate,
                    ItemId = x.ItemId,
                    ItemExternalId = x.Item.ExternalId,
                    ItemName = x.Item.Name,
                    ItemType = x.Item.Type,
                    CategoryId = x.Item.CategoryId,
                    VendorId = x.Item.VendorItem.VendorId,
                    ManufacturerId = x.Item.ManufacturerItem.ManufacturerId,
                    PackageQuantity = x.Item.PackageQuantity,
                    OrderCode = x.OrderCode,
                    QuantityForService = x.TotalQuantity - (x.PickedQuantity ?? 0),
                    QuantityAtService =
                        (x.PickedQuantity ?? 0) - (x.RestockedQuantity ?? 0) - (x.ScrappedQuantity ?? 0),
                    Note = x.Note,
                    SerialNumber = x.SerialNumber,
                    ServiceListId = x.ServiceListId,
                    UnitOfMeasure = x.Item.Units.DispenseUnit
                })
                .ToArray();

            // The distinct item ids limit the translation and custom field queries to the items on
            // this list.
            var itemIds = new HashSet<string>(views.Select(x => x.ItemId).Distinct());
            var locale = Thread.CurrentPrincipal.GetLocale();

            // Loads only the current locale and "Default" entries, keyed by item id and culture; a
            // missing key in a lookup gives an empty sequence, not an error.
            var translatedItems = _itemTranslationRepository.Get().AsNoTracking()
                .Where(t => itemIds.Contains(t.ItemId)
                            && (t.TranslationEntry.CultureCode == locale ||
                                t.TranslationEntry.CultureCode == "Default"))
                .Select(t => new {t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation})
                .ToLookup(t => new {t.ItemId, t.CultureCode}, t => t.Translation);

            // Custom field values are grouped by item id so each view can take its own group by
            // key.
            var dbItemProps = _customFieldValueRepository
                .Get()
                .AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId),
                    x =>
                        new
                        {
                            x.ItemId,
                            x.CustomFieldId,
                            x.Value
                        }, x => itemIds.Contains(x.ItemId)).ToLookup(x => x.ItemId,
                    x =>
                        new CustomFieldValueView
                        {
                            CustomFieldId = x.CustomFieldId,
                            Value = x.Value
                        });

            foreach (var view in views)
            {
                // Each view gets a new list, so views of the same item do not share one list; an
                // item with no values gets an empty list.
                view.CustomFieldValues = new List<CustomFieldValueView>(dbItemProps[view.ItemId]);

                // Falls back to the "Default" translation when none exists for the current locale,
                // and leaves the description null when neither exists.
                view.ItemDescription = translatedItems[new {view.ItemId, CultureCode = locale}].FirstOrDefault() ??
                                       translatedItems[
                                               new {view.ItemId, CultureCode = "Default"}]
                                           .FirstOrDefault();
            }
            // The result wraps an in-memory array, so further query operators run in memory, not
            // in the database.
            return views.AsQueryable();
        }

        /// <summary>
        /// Quantities, note, serial number and dates are taken from the client items as given; only
        /// item data, descriptions and custom fields come from the database.
        /// </summary>
        public IQueryable<InternalServiceListItemView> GetViewsAsync(ClientServiceListItem[] listItems)
        {
            var itemIds = new HashSet<string>(listItems.Select(x => x.ItemId).Distinct());

            // Item data is read once for all ids and keyed by item id for lookup per client item.
            var items = ItemRepository.Get()
                .AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.Id),
                    x => new
                    {
                        x.Id,
                        x.Name,
                        x.ExternalId,
                        x.Type,
                        x.PackageQuantity,
                        x.CategoryId,
                        x.VendorItem.VendorId,
                        x.ManufacturerItem.ManufacturerId
                    }, x => itemIds.Contains(x.Id))
                .ToDictionary(x => x.Id);

            // Same grouping as in the order-id overload: custom field values per item id, limited
            // to the ids in the request.
            var dbItemProps = _customFieldValueRepository.Get()
                .AsNoTracking()
                .Filter(itemIds, x => itemIds.Contains(x.ItemId),
                    x =>
                        new
                        {
                            x.ItemId,
                            x.CustomFieldId,
                            x.Value
                        }, x => itemIds.Contains(x.ItemId)).ToLookup(x => x.ItemId,
                    x =>
                        new CustomFieldValueView
                        {
                            CustomFieldId = x.CustomFieldId,
                            Value = x.Value
                        });

            // The locale is read from the current thread principal, so the result depends on the
            // calling user.
            var locale = Thread.CurrentPrincipal.GetLocale();

            var translations = _itemTranslationRepository.Get().AsNoTracking()
                .Where(t => itemIds.Contains(t.ItemId)
                            && (t.TranslationEntry.CultureCode == locale ||
                                t.TranslationEntry.CultureCode == "Default"))
                .Select(t => new {t.ItemId, t.TranslationEntry.CultureCode, t.TranslationEntry.Translation})
                .ToLookup(t => new {t.ItemId, t.CultureCode}, t => t.Translation);
            // Select is deferred: the lambda runs when the result is enumerated, against the
            // dictionary and lookups already built here.
            return
                listItems.Select(x =>
                {
                    // An item id with no database row gives a null item, so item fields become
                    // null and ItemType takes its default value.
                    var item = items.ContainsKey(x.ItemId) ? items[x.ItemId] : null;
                    return new InternalServiceListItemView()
                    {
                        Id = x.Id,
                        ItemId = x.ItemId,
                        ItemName = item?.Name,
                        ItemExternalId =  item?.ExternalId,
                        ItemDescription = translations[new {x.ItemId, CultureCode = locale}].FirstOrDefault()
                                          ?? translations[new {x.ItemId, CultureCode = "Default"}]
                                              .FirstOrDefault(),
                        ItemType = item?.Type ?? default(ItemType),
                        CategoryId = item?.CategoryId,
                        VendorId = item?.VendorId,
                        ManufacturerId = item?.ManufacturerId,
                        OrderCode = x.OrderCode,
                        PackageQuantity = item?.PackageQuantity,
                        QuantityAtService = x.QuantityAtService,
                        QuantityForService = x.QuantityForService,
                        ServiceListId = x.ServiceListId,
                        SerialNumber = x.SerialNumber,
                        ExpectedDate = x.ExpectedDate,
                        Note = x.Note,
                        CustomFieldValues = new List<CustomFieldValueView>(dbItemProps[x.ItemId])
                    };
                }).AsQueryable();
        }



        /// <summary>
        /// Passes the item's own service list as the owning list to the base overload.
        /// </summary>
        protected override void CreateScrapOrderQuantityEvent(ServiceListItem item, int oldScrappedQuantity)
        {
            CreateScrapOrderQuantityEvent(item, oldScrappedQuantity, item.ServiceList);
        }

        /// <summary>
        /// Same as the scrap hook, for goods received: the service list is passed along.
        /// </summary>
        protected override void CreateGoodsReceivedEvent(ServiceListItem item, int oldReceivedQuantity)
        {
            CreateGoodsReceivedEvent(item, oldReceivedQuantity, item.ServiceList);
        }

        /// <summary>
        /// Notifications are raised against the item's service list.
        /// </summary>
        protected override void CreateNotification(ServiceListItem item, int oldScrappedQuantity)
        {
            CreateNotification(item, oldScrappedQuantity, item.ServiceList);
        }

        /// <summary>
        /// Single throws when no item, or more than one, has this id.
        /// </summary>
        public override bool Delete(string id)
        {
            var item = Get().Single(d => d.Id == id);
            return Delete(item);
        }

        public override bool Delete(ServiceListItem item)
        {
            // The histories are copied to an array before the loop so the collection is not read
            // while its entries are being deleted.
            var histories = item.ServiceListItemHistories.ToArray();
            foreach (var history in histories)
            {
                ListItemHistoryService.Delete(history.Id);
            }

            // Frees the serialized instance only when the one picked unit is still out: picked is
            // 1 and restocked and scrapped are both 0. A null restocked or scrapped count counts
            // as 0.
            if ((item.PickedQuantity == 1 && (item.RestockedQuantity ?? 0) == 0 && (item.ScrappedQuantity ?? 0) == 0))
            {
                UpdateSerializedItemInstance(item, SerializedInstanceStatus.Available);
            }

            // The base delete runs last, after the histories are gone and the instance status is
            // set.
            return base.Delete(item);
        }

        protected override void UpdateSerializedItemInstance(ServiceListItem item, SerializedInstanceStatus status)
        {
            // Without both an item id and a serial number no instance can be matched, so the
            // status is left unchanged.
            if (item.ItemId != null && item.SerialNumber != null)
            {
                // SingleOrDefault gives null when no instance matches and throws when more than
                // one does.
                var serializedIntanceItem = _serializedItemInstanceService.Get()
                    .Where(x => x.ItemId == item.ItemId && x.SerialNumber == item.SerialNumber)
                    .SingleOrDefault();

                // Only the entity's status is set here; no save call is made in this method.
                if (serializedIntanceItem != null)
                    serializedIntanceItem.InstanceStatus = status;
            }
        }

        /// <summary>
        /// A lot number is returned only for a serialized item with lot tracking and a non-empty
        /// serial number; otherwise null.
        /// </summary>
        protected override string GetSerialInstanceLotNumber(ServiceListItem item)
        {
            if (!item.Item.HasLotNumbersTracking || !item.Item.IsSerialized ||
                string.IsNullOrEmpty(item.SerialNumber))
            {
                return null;
            }

            // Null when no serialized instance matches the item and serial number.
            return _serializedItemInstanceService.Get()
                .Where(x => x.ItemId == item.ItemId && x.SerialNumber == item.SerialNumber)
                .Select(x => x.LotNumber)
                .SingleOrDefault();
        }

        /// <summary>
        /// For an entity not marked deleted, other rows of the same item on the same list are
        /// removed before the base handles the entity; the base handling runs in both cases.
        /// </summary>
        public override void HandleDailyUseEntity(DailyUseItemAction dailyUseEntity, string[] properties)
        {
            if (!dailyUseEntity.IsDeleted)
            {
                // The entity's own id is excluded, so only the other rows for the item on that
                // list are selected.
                var deletedDailyUseSlips = Repository.Get()
                    .Where(x => x.ItemId == dailyUseEntity.ItemId && x.Id != dailyUseEntity.Id &&
                                x.ServiceListId ==
                                dailyUseEntity.ItemActionListId);
                // With a serial number, only rows with that serial are removed; without one, all
                // other rows of the item on the list are.
                if (dailyUseEntity.SerialNumber != null)
                {
                    deletedDailyUseSlips =
                        deletedDailyUseSlips.Where(x => x.SerialNumber == dailyUseEntity.SerialNumber);
                }

                // The query is materialized first, and each row goes through Delete(id), so its
                // histories and serialized instance are handled as in a normal delete.
                foreach (var item in deletedDailyUseSlips.ToArray())
                {
                    this.Delete(item.Id);
                }
            }
            base.HandleDailyUseEntity(dailyUseEntity, properties);
        }
    }
}
