/*
 * Keeps service list items (quantities of stock items tracked against a service list) consistent
 * with the events and history that depend on them. Add and both Update paths first normalize the
 * item's nullable quantities to zero and refresh its order code from the catalog item. After
 * saving, they write one history row per quantity that changed. An update then reloads the stored
 * item and, unless it came from synchronization, raises goods-received and scrap events. It then
 * sends scrap notifications and deletes the item once restocked plus scrapped equals the total.
 * Subclasses supply the owning service list through the abstract hooks at the end.
 */
using System;
using Autofac;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.MasterData.Client;
using Eldatix.TorvaNia.Purchase.Client;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using System.Collections.Generic;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Services.Administration;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.Extensions;

namespace Eldatix.TorvaNia.Stock.Services
{
    /// <summary>
    /// Generic over the stored list item and its history row type; both need parameterless
    /// constructors because Add and StoreChangeToHistory build them with object initializers.
    /// </summary>
    public abstract class ServiceListItemServiceBase<TEntity, THistoryEntity> :
        AdministrationStockEntityService<TEntity, Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemAction>
        where TEntity : ServiceListItemBase, new()
        where THistoryEntity : ServiceListItemHistoryBase, new()
    {
        /// <summary>
        /// Catalog item lookup; used to copy the service calibration code into each list item's
        /// OrderCode.
        /// </summary>
        protected readonly IItemRepository ItemRepository;
        /// <summary>
        /// Receives one row per quantity change, holding the signed delta rather than the new
        /// value.
        /// </summary>
        protected readonly IEntityService<THistoryEntity> ListItemHistoryService;
        private readonly IGoodsReceivedEventService _goodsReceivedEventService;
        private readonly IScrapOrderQuantityEventService _scrapOrderQtyEventService;
        private readonly IGeneralSettingsService _generalSettings;
        private readonly ICustomFieldService _customFieldService;
        /// <summary>
        /// Both remote clients are created once in the constructor and reused for every call on
        /// this service instance.
        /// </summary>
        private readonly IMasterDataClient _masterDataClient;
        private readonly IPurchaseClient _purchaseClient;
        /// <summary>
        /// Custom field views are read only on non-synchronization updates, just before the events
        /// are built, and are copied into every event's parameters; the synchronization path leaves
        /// whatever value an earlier update stored.
        /// </summary>
        private IReadOnlyDictionary<string, CustomFieldView> _customFields;

        public ServiceListItemServiceBase(
            IEntityRepository<TEntity> repository,
            IItemRepository itemRepository,
            IEntityService<THistoryEntity> listItemHistoryService,
            IGoodsReceivedEventService goodsReceivedService,
            IScrapOrderQuantityEventService scrapOrderQtyService,
            IMasterDataClientFactory masterDataClientFactory,
            IPurchaseClientFactory purchaseClientFactory,
            IGeneralSettingsService generalSettingsService,
            ICustomFieldService customFieldService,
            ObjectCopier copier) : base(repository, copier)
        {
            ListItemHistoryService = listItemHistoryService;
            ItemRepository = itemRepository;
            _goodsReceivedEventService = goodsReceivedService;
            _scrapOrderQtyEventService = scrapOrderQtyService;
            _generalSettings = generalSettingsService;
            _customFieldService = customFieldService;
            _masterDataClient = masterDataClientFactory.Create();
            _purchaseClient = purchaseClientFactory.Create();
        }

        /// <summary>
        /// An Id is assigned first so the history rows written below can reference it. Update(item)
        /// replaces null quantities with 0 on the same instance, so a quantity counts as a change
        /// here only if it is non-zero. For example, an item added with total 5 and nothing else
        /// gets a single Total row of +5.
        /// </summary>
        public override void Add(TEntity item)
        {
            if (string.IsNullOrEmpty(item.Id))
            {
                item.Id = Repository.GetId();
            }

            base.Add(Update(item));
            StoreChangeToHistory(item.Id, 0, item.TotalQuantity, ServiceListItemHistoryType.Total);
            StoreChangeToHistory(item.Id, 0, item.PickedQuantity, ServiceListItemHistoryType.Picked);
            StoreChangeToHistory(item.Id, 0, item.ReceivedQuantity, ServiceListItemHistoryType.Received);
            StoreChangeToHistory(item.Id, 0, item.RestockedQuantity, ServiceListItemHistoryType.Restocked);
            StoreChangeToHistory(item.Id, 0, item.ScrappedQuantity, ServiceListItemHistoryType.Scrapped);
        }

        /// <summary>
        /// Only changes the given object; nothing is saved or recorded here. A null
        /// QuantityForService keeps the current total. A non-empty scrapped value is copied over.
        /// An empty one means scrap whatever was not received: total 10 with 7 received gives 3
        /// scrapped, and a null received quantity yields null. If ScrappedQuantity itself is null,
        /// neither branch runs.
        /// </summary>
        public void UpdateFromMassUpdate(TEntity item, InternalListItemMassUpdate massUpdate)
        {
            item.TotalQuantity = massUpdate.QuantityForService ?? item.TotalQuantity;
            if (massUpdate.ScrappedQuantity?.IsEmpty == false)
            {
                item.ScrappedQuantity = massUpdate.ScrappedQuantity?.Value ?? item.ScrappedQuantity;
            }

            if (massUpdate.ScrappedQuantity?.IsEmpty ?? false)
            {
                item.ScrappedQuantity = item.TotalQuantity - item.ReceivedQuantity;
            }
        }

        /// <summary>
        /// Saves and records history, notifications and deletion like Update, but raises no
        /// goods-received or scrap events and does not reload custom fields.
        /// </summary>
        public bool UpdateFromSynchronization(TEntity item, string id)
        {
            return Update(item, id, true);
        }

        public override bool Update(TEntity item, string id)
        {
            return Update(item, id, false);
        }

        /// <summary>
        /// The stored item must be read before base.Update, since the originals are what the
        /// history deltas, events and notification compare against. Null originals count as 0.
        /// </summary>
        private bool Update(TEntity item, string id, bool isForSynchronization)
        {
            var originalItem = Repository.Get(id);

            var originalTotalQuantity = originalItem.TotalQuantity;
            var originalPickedQuantity = originalItem.PickedQuantity ?? 0;
            var originalReceivedQuantity = originalItem.ReceivedQuantity ?? 0;
            var originalRestockedQuantity = originalItem.RestockedQuantity ?? 0;
            var originalScrapedQuantity = originalItem.ScrappedQuantity ?? 0;
            var result = base.Update(Update(item), id);

            // Serialized instances follow the direction of the scrap change: up marks them
            // Scrapped, down returns them to InStock. An unchanged value or a null new value
            // leaves them alone, because lifted comparisons with null are false.
            if (item.ScrappedQuantity > originalScrapedQuantity)
            {
                this.UpdateSerializedItemInstance(item, SerializedInstanceStatus.Scrapped);
            }
            else if (item.ScrappedQuantity < originalScrapedQuantity)
            {
                this.UpdateSerializedItemInstance(item, SerializedInstanceStatus.InStock);
            }

            StoreChangeToHistory(id, originalTotalQuantity, item.TotalQuantity, ServiceListItemHistoryType.Total);
            StoreChangeToHistory(id, originalPickedQuantity, item.PickedQuantity, ServiceListItemHistoryType.Picked);
            StoreChangeToHistory(id, originalReceivedQuantity, item.ReceivedQuantity,
                ServiceListItemHistoryType.Received);
            StoreChangeToHistory(id, originalRestockedQuantity, item.RestockedQuantity,
                ServiceListItemHistoryType.Restocked);
            StoreChangeToHistory(id, originalScrapedQuantity, item.ScrappedQuantity,
                ServiceListItemHistoryType.Scrapped);
            // Reloaded from the repository so the events, notification and deletion check work on
            // the item as it was stored, not on the caller's object.
            item = Repository.Get(item.Id);

            if (!isForSynchronization)
            {
                _customFields = _customFieldService.GetItemCustomFieldViews();
                CreateGoodsReceivedEvent(item, originalReceivedQuantity);
                CreateScrapOrderQuantityEvent(item, originalScrapedQuantity);
            }

            CreateNotification(item, originalScrapedQuantity);

            // Once everything has been restocked or scrapped, the line is finished and removed.
            // For example, total 4 with 1 restocked and 3 scrapped is deleted. The result of the
            // earlier save is still returned.
            if (item.TotalQuantity == item.RestockedQuantity + item.ScrappedQuantity)
            {
                Delete(item.Id);
            }

            return result;
        }

        /// <summary>
        /// Hook with an empty default; subclasses that track serialized instances override it.
        /// </summary>
        protected virtual void UpdateSerializedItemInstance(TEntity item, SerializedInstanceStatus status)
        {
        }

        /// <summary>
        /// Called through a subclass that supplies the owning service list. The vendor, its
        /// currency and the stock and device fields all come from that list, so the service vendor
        /// fields repeat the list vendor. Remote lookups block on .Result.
        /// </summary>
        protected void CreateScrapOrderQuantityEvent(TEntity item, int oldScrappedQuantity, ServiceListBase serviceList)
        {
            if (oldScrappedQuantity == item.ScrappedQuantity)
            {
                // If the scrapped quantity does not change we skip creating the event.
                return;
            }

            var manufacturer = string.IsNullOrEmpty(item.Item.ManufacturerItem?.ManufacturerId)
                ? null
                : _masterDataClient.GetManufacturerAsync(item.Item.ManufacturerItem?.ManufacturerId).Result;

            var vendor = _masterDataClient.GetVendorAsync(serviceList.VendorId, true).Result;
            var vendorCurrency = vendor == null ? null : _masterDataClient.GetVendorCurrencyAsync(vendor.Id).Result;
            var itemVendorCurrency = string.IsNullOrEmpty(item.Item.VendorItem?.VendorId)
                ? null
                : _masterDataClient.GetVendorCurrencyAsync(item.Item.VendorItem?.VendorId).Result;
            var lotNumber = GetSerialInstanceLotNumber(item);
            // The price covers only the change in scrapped quantity. Service price 20 with scrap
            // moving from 1 to 3 gives 40 in the vendor's currency, and a decrease gives a
            // negative amount. It is then converted with the vendor currency ratios, which are
            // null when no vendor was found.
            var listPriceInPurchaseCurrency = (item.Item.ServiceCalibration?.Price ?? 0) * ((item.ScrappedQuantity ?? 0) - oldScrappedQuantity);
            var totalSystemPrice = CurrencyConversion.ToSystem(vendorCurrency?.RatioFrom, vendorCurrency?.RatioTo, listPriceInPurchaseCurrency);
            var currency = _generalSettings.GetGeneralSettingGroup().GeneralSettings.Currency;
            var currencyPosition = _generalSettings.GetGeneralSettingGroup().GeneralSettings.CurrencyPosition;

            // The purchase fields ending in 2 describe the catalog item's own vendor item, falling
            // back to the system currency and position when that vendor has no currency.
            var eventParams = new ScrapOrderQuantityEventParams
            {
                OldScrappedQuantity = oldScrappedQuantity,
                ScrappedQuantity = item.ScrappedQuantity ?? 0,
                AcquisitionType = AcquisitionType.Service.ToString(),
                ServiceType = item.Item.ServiceCalibration?.Type?.ToString(),
                StockId = serviceList.StockId,
                StockName = serviceList.StockName,
                DeviceName = serviceList.DeviceName,
                DeviceId = serviceList.DeviceId,
                ItemId = item.ItemId,
                ItemExternalId = item.Item.ExternalId,
                ItemName = item.Item.Name,
                ItemType = (int?)item.Item.Type,
                ItemTypeText = item.Item.Type.ToString(),
                ItemOwnClassification = item.Item.Classification.ToString(),
                ItemTranslations = item.Item.Translations.GetTranslationUnits(),
                SerialNumber = item.SerialNumber,
                OrderCode = item.OrderCode,
                VendorId = serviceList.VendorId,
                VendorBusinessId = vendor?.VendorId,
                VendorName = vendor?.Name,
                PurchasePackageQuantity = item.Item.VendorItem?.PurchasePackageQuantity ?? 1,
                ServiceVendorId = item.Item.ServiceCalibration?.ServiceVendorId,
                ServiceVendorBusinessId = vendor?.VendorId,
                ServiceVendorName = vendor?.Name,
                ServiceCode = item.OrderCode,
                ManufacturerId = item.Item.ManufacturerItem?.ManufacturerId,
                ManufacturerBusinessId = manufacturer?.ManufacturerId,
                ManufacturerName = manufacturer?.Name,
                ManufacturerItemId = item.Item.ManufacturerItem?.OrderCode,
                CategoryId = item.Item.CategoryId,
                CategoryName = item.Item.Category?.Name,
                CategoryPath = item.Item.Category?.CreateCategoryPath(),
                TotalPrice = totalSystemPrice,
                IsAssembly = item.Item.IsAssembly,
                ItemCustomFieldValues = item.Item.CustomFieldValues.ToViews(),
                CustomFields = _customFields,
                UnitOfMeasure = item.Item.Units?.DispenseUnit?.ToString(),
                Currency = currency,
                CurrencyPosition = currencyPosition,
                LeadTimeInDays = item.Item.VendorItem?.LeadTime.CalculateNumberOfDays(),
                ServiceLeadTimeInDays = item.Item.ServiceCalibration?.LeadTime.CalculateNumberOfDays(),
                ServicePrice = item.Item.ServiceCalibration?.Price == null
                    ? (decimal?)null
                    : CurrencyConversion.ToSystem(vendorCurrency?.RatioFrom, vendorCurrency?.RatioTo, item.Item.ServiceCalibration.Price.Value),
                MinQuantityForService = item.Item.ServiceCalibration?.MinQuantityForService,
                LotNumber = lotNumber,
                PurchasePricePerPiece2 = item.Item.VendorItem?.PricePerPiece ?? 0,
                PurchaseGrossPricePerPiece2 = item.Item.VendorItem?.GrossPricePerPiece ?? 0,
                PurchaseCurrency2 = itemVendorCurrency?.Name ?? currency,
                PurchaseCurrencyPosition2 = itemVendorCurrency?.Position ?? currencyPosition,
                PurchaseUnitOfMeasure2 = item.Item.Units?.PurchaseUnit?.ToString()
            };
            // The assembled parameters are handed to the shared event creator together with the
            // scrap event service.
            EventCreator.CreateScrapOrderQuantityEvent(_scrapOrderQtyEventService, eventParams);
        }

        /// <summary>
        /// Only increases in scrap are reported, with null counted as 0: going from 2 to 5 sends a
        /// quantity of 3, and any decrease or no change sends nothing.
        /// </summary>
        protected void CreateNotification(TEntity item, int oldScrapQuantity, ServiceListBase serviceList)
        {
            if (oldScrapQuantity >= item.ScrappedQuantity.GetValueOrDefault())
            {
                return;
            }

            // Both sends are awaited in turn, so a master data failure skips the purchase send.
            // Any exception, including from the vendor lookup, is logged and swallowed, so the
            // calling Update still reaches its deletion check.
            try
            {
                var vendor = _masterDataClient.GetVendorAsync(serviceList.VendorId, true).Result;
                var quantity = item.ScrappedQuantity.GetValueOrDefault() - oldScrapQuantity;
                _masterDataClient.SendScrappedServiceItemNotificationAsync(
                        new MasterData.Client.Proxies.NotificationProxy
                        {
                            VendorId = vendor?.VendorId,
                            VendorName = vendor?.Name,
                            StockName = serviceList.StockName,
                            DeviceName = serviceList.DeviceName,
                            ExternalOrderId = item.OrderCode,
                            ItemId = item.ItemId,
                            ScrappedQuantity = quantity,
                        })
                    .Wait();

                _purchaseClient.SendScrappedServiceItemNotificationAsync(new Purchase.Client.Proxies.NotificationProxy
                        {
                            VendorId = vendor?.VendorId,
                            VendorName = vendor?.Name,
                            StockName = serviceList.StockName,
                            DeviceName = serviceList.DeviceName,
                            ExternalOrderId = item.OrderCode,
                            ItemId = item.ItemId,
                            ScrappedQuantity = quantity,
                        })
                    .Wait();
            }
            catch (Exception e)
            {
                StockEventSource.AdministrationLog.Failure(e);
            }
        }

        /// <summary>
        /// Mirrors the scrap event, but is keyed on the received quantity. It is skipped when
        /// unchanged, and it prices only the newly received amount. For example, a service price of
        /// 15 with receipt moving from 0 to 2 gives 30 before currency conversion.
        /// </summary>
        protected void CreateGoodsReceivedEvent(TEntity item, int oldReceivedQuantity, ServiceListBase serviceList)
        {
            if (oldReceivedQuantity == item.ReceivedQuantity)
            {
                // If the received quantity does not change we skip creating the event.
                return;
            }

            var manufacturer = string.IsNullOrEmpty(item.Item.ManufacturerItem?.ManufacturerId)
                ? null
                : _masterDataClient.GetManufacturerAsync(item.Item.ManufacturerItem?.ManufacturerId).Result;

            var vendor = _masterDataClient.GetVendorAsync(serviceList.VendorId, true).Result;
            var vendorCurrency = vendor == null ? null : _masterDataClient.GetVendorCurrencyAsync(vendor.Id).Result;
            var itemVendorCurrency = string.IsNullOrEmpty(item.Item.VendorItem?.VendorId)
                ? null
                : _masterDataClient.GetVendorCurrencyAsync(item.Item.VendorItem?.VendorId).Result;
            var lotNumber = GetSerialInstanceLotNumber(item);
            var listPriceInPurchaseCurrency = (item.Item.ServiceCalibration?.Price ?? 0) * ((item.ReceivedQuantity ?? 0) - oldReceivedQuantity);
            var totalSystemPrice = CurrencyConversion.ToSystem(vendorCurrency?.RatioFrom, vendorCurrency?.RatioTo, listPriceInPurchaseCurrency);
            var currency = _generalSettings.GetGeneralSettingGroup().GeneralSettings.Currency;
            var currencyPosition = _generalSettings.GetGeneralSettingGroup().GeneralSettings.CurrencyPosition;

            var eventParams = new GoodsReceivedEventParams
            {
                AcquisitionType = AcquisitionType.Service.ToString(),
                ServiceType = item.Item.ServiceCalibration?.Type?.ToString(),
                OldReceivedQuantity = oldReceivedQuantity,
                ReceivedQuantity = item.ReceivedQuantity ?? 0,
                StockId = serviceList.StockId,
                StockName = serviceList.StockName,
                DeviceName = serviceList.DeviceName,
                DeviceId = serviceList.DeviceId,
                ItemId = item.ItemId,
                ItemExternalId = item.Item.ExternalId,
                ItemName = item.Item.Name,
                ItemType = (int?)item.Item.Type,
                ItemTypeText = item.Item.Type.ToString(),
                ItemOwnClassification = item.Item.Classification.ToString(),
                ItemTranslations = item.Item.Translations.GetTranslationUnits(),
                SerialNumber = item.SerialNumber,
                OrderCode = item.OrderCode,
                VendorId = serviceList.VendorId,
                VendorBusinessId = vendor?.VendorId,
                VendorName = vendor?.Name,
                PurchasePackageQuantity = item.Item.VendorItem?.PurchasePackageQuantity ?? 1,
                ServiceVendorId = item.Item.ServiceCalibration?.ServiceVendorId,
                ServiceVendorBusinessId = vendor?.VendorId,
                ServiceVendorName = vendor?.Name,
                ServiceCode = item.OrderCode,
                ManufacturerId = item.Item.ManufacturerItem?.ManufacturerId,
                ManufacturerBusinessId = manufacturer?.ManufacturerId,
                ManufacturerName = manufacturer?.Name,
                ManufacturerItemId = item.Item.ManufacturerItem?.OrderCode,
                CategoryId = item.Item.CategoryId,
                CategoryName = item.Item.Category?.Name,
                CategoryPath = item.Item.Category?.CreateCategoryPath(),
                TotalPrice = totalSystemPrice,
                ItemCustomFieldValues = item.Item.CustomFieldValues.ToViews(),
                CustomFields = _customFields,
                UnitOfMeasure = item.Item.Units?.DispenseUnit?.ToString(),
                Currency = currency,
                CurrencyPosition = currencyPosition,
                LeadTimeInDays = item.Item.VendorItem?.LeadTime.CalculateNumberOfDays(),
                ServiceLeadTimeInDays = item.Item.ServiceCalibration?.LeadTime.CalculateNumberOfDays(),
                ServicePrice = item.Item.ServiceCalibration?.Price == null
                    ? (decimal?)null
                    : CurrencyConversion.ToSystem(vendorCurrency?.RatioFrom, vendorCurrency?.RatioTo, item.Item.ServiceCalibration.Price.Value),
                MinQuantityForService = item.Item.ServiceCalibration?.MinQuantityForService,
                LotNumber = lotNumber,
                PurchasePricePerPiece2 = item.Item.VendorItem?.PricePerPiece ?? 0,
                PurchaseGrossPricePerPiece2 = item.Item.VendorItem?.GrossPricePerPiece ?? 0,
                PurchaseCurrency2 = itemVendorCurrency?.Name ?? currency,
                PurchaseCurrencyPosition2 = itemVendorCurrency?.Position ?? currencyPosition,
                PurchaseUnitOfMeasure2 = item.Item.Units?.PurchaseUnit?.ToString()
            };
            // The assembled parameters are handed to the shared event creator together with the
            // goods-received event service.
            EventCreator.CreateGoodsReceivedEvent(_goodsReceivedEventService, eventParams);
        }

        /// <summary>
        /// Mutates and returns the same instance. Null partial quantities become 0 before saving,
        /// and OrderCode is always overwritten from the catalog item's service calibration code, so
        /// a caller-supplied code does not survive.
        /// </summary>
        private TEntity Update(TEntity item)
        {
            item.TotalQuantity = item.TotalQuantity;
            item.PickedQuantity = item.PickedQuantity.GetValueOrDefault();
            item.ReceivedQuantity = item.ReceivedQuantity.GetValueOrDefault();
            item.RestockedQuantity = item.RestockedQuantity.GetValueOrDefault();
            item.ScrappedQuantity = item.ScrappedQuantity.GetValueOrDefault();
            var foundItem = ItemRepository.Get(item.ItemId);
            item.OrderCode = foundItem.ServiceCalibration.Code;
            return item;
        }

        /// <summary>
        /// Stores the signed difference with a UTC timestamp. For example, 3 to 5 records +2, and 3
        /// to null records -3, since null differs from 3 and is then read as 0. Equal values write
        /// nothing.
        /// </summary>
        private void StoreChangeToHistory(string id, int originalQuantity, int? newQuantity,
            ServiceListItemHistoryType type)
        {
            if (originalQuantity != newQuantity)
            {
                ListItemHistoryService.Add(new THistoryEntity
                {
                    Quantity = newQuantity.GetValueOrDefault() - originalQuantity,
                    Type = type,
                    ServiceListItemId = id,
                    Date = DateTimeOffset.UtcNow
                });
            }
        }

        /// <summary>
        /// Maps a daily-use action onto a new list item. The action's list becomes the service
        /// list, the available quantity counts as picked, and the not-received quantity as
        /// scrapped. The order code comes from the catalog item, as in Update.
        /// </summary>
        public override TEntity CreateNewFromDailyUseEntity(Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemAction dailyUseEntity,
            string[] properties)
        {
            var item = base.CreateNewFromDailyUseEntity(dailyUseEntity, properties);
            item.ServiceListId = dailyUseEntity.ItemActionListId;
            var foundItem = ItemRepository.Get(dailyUseEntity.ItemId);
            item.PickedQuantity = dailyUseEntity.AvailableQuantity;
            item.ScrappedQuantity = dailyUseEntity.NotReceivedQuantity;
            item.OrderCode = foundItem.ServiceCalibration.Code;
            return item;
        }

        /// <summary>
        /// Called by non-synchronization updates with the scrapped quantity from before the save;
        /// implementations can pass their service list to the protected overload above.
        /// </summary>
        protected abstract void CreateScrapOrderQuantityEvent(TEntity item, int oldScrappedQuantity);

        /// <summary>
        /// Called by non-synchronization updates with the received quantity from before the save.
        /// </summary>
        protected abstract void CreateGoodsReceivedEvent(TEntity item, int oldReceivedQuantity);

        /// <summary>
        /// Called after every update, synchronization included, with the scrapped quantity from
        /// before the save.
        /// </summary>
        protected abstract void CreateNotification(TEntity item, int oldScrappedQuantity);

        /// <summary>
        /// Supplies the LotNumber field for both the goods-received and scrap event parameters.
        /// </summary>
        protected abstract string GetSerialInstanceLotNumber(TEntity item);
    }
}
