/*
 * Receives goods against item actions in two steps. Transform looks up the item actions behind
 * each quantity view, adds the received amount to them and lazily yields each action paired with a
 * new GoodsReceived entity. AddMany groups those pairs by item. For each action it handles
 * overstocking when needed, inserts one goods-received event per entity and per serial-number
 * split, and saves the updated quantities. It then sends one e-mail notification per item. Because
 * Transform is an iterator, its lookups and quantity increments run only while AddMany enumerates
 * the pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class GoodsReceivedService : IGoodsReceivedService
    {
        /// <summary>
        /// Passed to SplitAndCloneBySerialNumbersIfAny to make the per-serial copies of an entity.
        /// </summary>
        private readonly ObjectCopier _copier;
        /// <summary>
        /// Sink for the finished goods-received events, through its Insert call.
        /// </summary>
        private readonly IGoodsReceivedEventService _goodsReceivedService;
        private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;
        private readonly IItemActionService _itemActionService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IItemNotificationService _notificationService;
        private readonly IOverstockingService _overstockingService;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly ISettingsViewRepository _settings;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;

        public GoodsReceivedService(
            IGoodsReceivedEventService goodsReceivedService,
            IDailyUseItemDeviceAssignmentService deviceAssignmentService,
            IItemActionService itemActionService,
            IItemActionListService itemActionListService,
            IItemNotificationService notificationService,
            IOverstockingService overstockingService,
            IVendorSettingsRepository vendorSettingsRepository,
            ISettingsViewRepository settings,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            ObjectCopier copier
        )
        {
            _goodsReceivedService = goodsReceivedService;
            _deviceAssignmentService = deviceAssignmentService;
            _itemActionService = itemActionService;
            _itemActionListService = itemActionListService;
            _notificationService = notificationService;
            _overstockingService = overstockingService;
            _vendorSettingsRepository = vendorSettingsRepository;
            _settings = settings;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _copier = copier;
        }

        /// <summary>
        /// Builds and inserts the events for one entity. It requires exactly one device assignment
        /// for the entity's item on its device, because Single throws on none or on several.
        /// </summary>
        private void GenerateGoodsReceivedEvent(GoodsReceived entity, ItemActionView itemAction,
            IReadOnlyDictionary<string, CustomFieldView> customFields, string[] legacyCustomFields)
        {
            var deviceAssignment = _deviceAssignmentService.GetEntitiesIncludedViews(entity.DeviceId)
                .Single(v => v.ItemId == entity.ItemId);
            // An entity without its own vendor falls back to the vendor of the action's list,
            // which can also be null.
            var vendorId = entity.VendorId ?? _itemActionListService.GetView(itemAction.ItemActionListId)?.VendorId;
            var itemVendorSettings = _vendorSettingsRepository.Get(vendorId);
            // Vendor settings of the vendor tied to the assigned item, or null when the item has
            // no vendor item. ServiceVendorHelper.Update receives the first vendor's settings,
            // while this value goes into the event fill.
            var assignedVendorItemSettings = deviceAssignment.Item.VendorItem != null ? _vendorSettingsRepository.Get(deviceAssignment.Item.VendorItem.VendorId) : null;

            var itemCustomFieldValues = deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyCustomFields);

            var businessType = entity.Type;
            // Purchases are priced from the vendor item's price per piece; any other type uses the
            // service calibration price. A missing source gives 0.
            var priceForCalculation =
                businessType != AcquisitionType.Purchase.ToString()
                    ? deviceAssignment.Item.ServiceCalibration?.Price ?? 0.0M
                    : deviceAssignment.Item.VendorItem?.PricePerPiece ?? 0.0M;
            // Unit price converted with the vendor's currency ratio; it is used below when the
            // action carries no total price.
            var currencyConversion = CurrencyConversion.ToSystem(itemVendorSettings?.CurrencyRationFrom,
                itemVendorSettings?.CurrencyRationTo, priceForCalculation);

            // Exactly one settings row must exist, otherwise Single throws.
            var settingsView = _settings.Get().Single();

            // The source entity gets a fresh id before splitting, and each split piece gets its
            // own id inside the loop.
            entity.Id = Guid.NewGuid().ToString();
            foreach (var goodsReceived in entity.SplitAndCloneBySerialNumbersIfAny(_copier))
            {
                goodsReceived.Id = Guid.NewGuid().ToString();
                // Read from the source entity, so it is the same for every split piece. An empty
                // type, Available or Purchase selects the vendor order code, while other types
                // select the service calibration code and service type.
                var forSme = string.IsNullOrEmpty(entity.Type) || entity.Type == ItemActionType.Available.ToString() || entity.Type == ItemActionType.Purchase.ToString();

                var @event = new GoodsReceivedEvent().FillEventFromItemActionEntity(goodsReceived,
                    EventType.GoodsReceived, deviceAssignment, null, itemVendorSettings, assignedVendorItemSettings, settingsView, customFields, itemCustomFieldValues);
                @event.OrderCode = forSme ? deviceAssignment.Item.VendorItem?.OrderCode : deviceAssignment.Item.ServiceCalibration?.Code;
                @event.ServiceType = 
                        forSme 
                            ? null
                            : deviceAssignment.Item.HasServiceCalibration
                                ? deviceAssignment.Item.ServiceCalibration?.Type?.ToString()
                                : null;
                // Prorates the action's total by the received share, divided first and then
                // multiplied. For example, a total price of 100 over a total quantity of 4, with a
                // piece quantity of 1, gives 25. Without a total price it is the converted unit
                // price times the quantity.
                @event.TotalPrice = itemAction.TotalPrice != null
                        ? itemAction.TotalPrice.Value / itemAction.TotalQuantity * goodsReceived.Quantity
                        : currencyConversion * goodsReceived.Quantity;

                ServiceVendorHelper.Update(@event, deviceAssignment.Item, itemVendorSettings, _vendorSettingsRepository);

                // Rollback purchases get no purchase price, currency, unit or quantity fields.
                if (entity.ItemActionType != ItemActionType.RollBackPurchase)
                {
                    // AvailableSet quantities are already in dispense units. So the purchased
                    // quantity is the piece quantity itself and the unit is the dispense unit.
                    // Otherwise the quantity is converted from dispense units and the purchase
                    // unit is reported.
                    var isDispenseQuantity = entity.ItemActionType == ItemActionType.AvailableSet;
                    // Prorated like TotalPrice, but the fallback uses the unconverted price.
                    @event.PurchaseTotalPrice = itemAction.PurchaseTotalPrice != null
                        ? itemAction.PurchaseTotalPrice.Value / itemAction.TotalQuantity * goodsReceived.Quantity
                        : priceForCalculation * goodsReceived.Quantity;
                    @event.PurchaseTotalGrossPrice = (itemAction.PurchaseTotalGrossPrice / itemAction.TotalQuantity) * goodsReceived.Quantity;
                    @event.PurchaseCurrency = itemVendorSettings?.Currency ?? settingsView.Currency;
                    @event.PurchaseCurrencyPosition = itemVendorSettings?.CurrencyPosition?.ToString()
                                                       ?? settingsView.CurrencyPosition;
                    @event.PurchaseUnitOfMeasure = isDispenseQuantity ? itemAction.Units?.DispenseUnit?.ToString() : itemAction.Units?.PurchaseUnit?.ToString();
                    @event.PurchasedQuantity = isDispenseQuantity ? (decimal?)goodsReceived.Quantity : itemAction.Units?.FromDispenseQuantity(goodsReceived.Quantity);
                }

                // These fields are set for every event, rollbacks included; the currency comes
                // from the system settings, not from the vendor.
                @event.UnitOfMeasure = itemAction.Units?.DispenseUnit?.ToString();
                @event.Currency = settingsView.Currency;
                @event.CurrencyPosition = settingsView.CurrencyPosition;
                @event.LineReference = itemAction.LineReference;
                _goodsReceivedService.Insert(@event);
            }
        }

        /// <summary>
        /// Expects pairs whose ReceivedQuantity has already been raised, as Transform does. The
        /// returned sequence is a lazy projection over pairs.
        /// </summary>
        public IEnumerable<ItemActionView> AddMany(IEnumerable<ActionGoodsReceivedPair> pairs, string deviceId)
        {
            // Settings and custom-field definitions are loaded once and shared by all groups.
            var settingsView = _settings.Get().Single();
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var sfiItemCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFields);

            // Grouping by item lets the notification report one summed quantity per item.
            foreach (var group in pairs.GroupBy(x => x.ItemAction.ItemId))
            {
                // if received quantity more than exist, then need to call OverstockingService
                foreach (ItemActionOperationEntityPair<GoodsReceived> itemActionPair in group)
                {
                    var totalQuantity = itemActionPair.ItemAction.TotalQuantity;
                    // Lifted int addition, so the sum is null if either part is null, and then the
                    // overstock check is false. For example, a total of 10 with 8 received and 4
                    // not received gives 12, which is greater than 10 and triggers overstocking
                    // handling.
                    int? quantityAfterReceiving = itemActionPair.ItemAction.ReceivedQuantity + itemActionPair.ItemAction.NotReceivedQuantity;
                    if (totalQuantity < quantityAfterReceiving.GetValueOrDefault() && quantityAfterReceiving.HasValue)
                    {
                        _overstockingService.HandleOverstocking(itemActionPair.ItemAction, sfiItemCustomFields,
                            legacyCustomFields);
                    }

                    foreach (GoodsReceived goodsReceived in itemActionPair.Entities)
                    {
                        GenerateGoodsReceivedEvent(goodsReceived, itemActionPair.ItemAction, 
                            sfiItemCustomFields, legacyCustomFields);
                    }

                    // Quantities are saved after the events for this action have been inserted.
                    _itemActionService.UpdateQuantities(itemActionPair.ItemAction);
                }

                // Any exception while building or sending the notification is ignored, so the
                // remaining groups are still processed.
                try
                {
                    var firstUnit = group.First().ItemAction.Units;
                    var unitType = firstUnit?.DispenseUnit?.ToString();
                    // Sums the quantity of every entity across all actions of the item.
                    decimal quantity = group.Sum(x => x.Entities.Sum(g => g.Quantity));
                    // If any entity is of type Available, the sum is converted to purchase units
                    // with the first action's units. The int cast truncates any fraction first.
                    // Null units throw here and are caught by the empty catch.
                    if (group.Any(x => x.Entities.Any(a => a.Type == ItemActionType.Available.ToString())))
                    {
                        quantity = firstUnit.FromDispenseQuantity((int)quantity);
                        unitType = group.First().ItemAction.Units.PurchaseUnit.ToString();
                    }

                    _notificationService.SendEmailItemNotification(group.Key, deviceId,
                        quantity, unitType, "Goods Received", Thread.CurrentPrincipal.GetUserName(), settingsView.CompanyName);
                }
                catch (Exception)
                {
                }
            }

            // Item actions are returned in input order, one per pair.
            return pairs.Select(x => x.ItemAction);
        }

        /// <summary>
        /// Runs lazily: views are looked up and item actions changed only as the caller enumerates.
        /// </summary>
        public IEnumerable<ActionGoodsReceivedPair> Transform(ItemActionQuantityView[] views, string deviceId)
        {
            foreach (var view in views)
            {
                // Received quantity can be zero for partial return.
                // In such cases, this iteration should skip.
                if (view.ReceivedQuantity == 0)
                {
                    continue;
                }

                var itemActions = new List<ItemActionView>();
                // With serial numbers, one action per serial is looked up in the view's list and
                // item. The loop stops once the count reaches ReceivedQuantity, so 3 serials with
                // a ReceivedQuantity of 2 use only the first two. SingleOrDefault throws if two
                // actions share a serial and yields null if none matches.
                if (view.SerialNumbers?.Any() == true)
                {
                    foreach (var serialNumber in view.SerialNumbers)
                    {
                        itemActions.Add(
                            _itemActionService.GetViews(view.ItemActionListId, view.ItemId).SingleOrDefault(x => x.SerialNumber == serialNumber));
                        if (itemActions.Count == view.ReceivedQuantity)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Without serials, the single action is fetched by the view's id.
                    itemActions.Add(_itemActionService.GetView(view.Id));
                }

                // Any failed lookup aborts before any pair for this view is yielded.
                if (itemActions.Contains(null))
                    throw new InvalidOperationException("ItemAction not found for receiving quantity.");

                // The list can be null; then all list-derived fields below are null.
                var list = _itemActionListService.GetView(view.ItemActionListId);
                foreach (var itemAction in itemActions)
                {
                    // A missing received quantity counts as 0. A serial action gets 1 added, while
                    // a plain action gets the view's full received quantity added.
                    itemAction.ReceivedQuantity = itemAction.ReceivedQuantity.GetValueOrDefault() + (view.SerialNumbers?.Any() == true ? 1 : view.ReceivedQuantity);

                    // The list id is kept only for order lists. A serial action yields an entity
                    // with quantity 1 carrying only its own serial; otherwise the view's quantity
                    // and serial array are used.
                    yield return new ActionGoodsReceivedPair(itemAction, new GoodsReceived()
                    {
                        ItemActionListId = list?.IsOrder() == true ? list?.ItemActionListId : null,
                        Reference = list?.Reference,
                        Type = list?.GetBusinessType(),
                        ItemActionType = list?.Type,
                        OrderCode = itemAction.OrderCode,
                        UserName = Thread.CurrentPrincipal.GetUserName(),
                        ItemId = itemAction.ItemId,
                        DeviceId = deviceId,
                        Quantity = view.SerialNumbers?.Any() == true ? 1 : view.ReceivedQuantity,
                        SerialNumbers = view.SerialNumbers?.Any() == true ? new[] { itemAction.SerialNumber } : view.SerialNumbers,
                        TotalQuantity = itemAction.TotalQuantity,
                        TotalPrice = itemAction.TotalPrice,
                        PurchaseTotalPrice = itemAction.PurchaseTotalPrice,
                        PurchaseTotalGrossPrice = itemAction.PurchaseTotalGrossPrice,
                        VendorId = list?.VendorId
                    });
                }
            }
        }
    }
}
