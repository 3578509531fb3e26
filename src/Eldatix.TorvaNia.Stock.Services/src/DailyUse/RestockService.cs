/*
 * Records stock coming back into a device's locations from order, service-restock, service and
 * calibration item action lists. Transform pairs the incoming location quantities and serialized
 * instances with item actions and lazily yields triplets of action view, Restock entities and list
 * type. AddMany groups those triplets by item, checks order lines for overstocking, calls Add for
 * each entity, updates the action's quantities and sends goods-received and restock-from-service
 * emails. Add raises the location quantity, refreshes serialized instances, may add the item to an
 * internal service list, and inserts a restock event and, while goods are still outstanding, a
 * goods-received event. The ItemActionView objects passed along are shared and changed in place:
 * Transform raises RestockedQuantity and Add raises ReceivedQuantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Contexts;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Holds only injected services; every lookup of assignments, vendors, settings and action
    /// lists goes through RestockContext.
    /// </summary>
    public class RestockService : IRestockService
    {
        private readonly IDailyUseItemLocationQuantityService _quantityService;
        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IDailyUseSerializedItemInstanceCommentService _serializedItemInstanceCommentService;
        private readonly IRestockEventService _eventService;
        /// <summary>
        /// Used to clone a Restock once per serial number before each clone is restocked.
        /// </summary>
        private readonly ObjectCopier _copier;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly IItemNotificationService _notificationService;
        private readonly IGoodsReceivedEventService _goodsReceivedEventService;
        private readonly IOverstockingService _overstockingService;
        private readonly IDailyUseItemDeviceAssignmentService _deviceAssignmentService;
        private readonly IItemActionService _itemActionService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
        /// <summary>
        /// Supplies location and device assignments, vendor settings, system settings, item action
        /// lists and item actions for one restock run.
        /// </summary>
        private readonly RestockContext _restockContext;

        public RestockService(
            IDailyUseItemLocationQuantityService quantityService,
            IDailyUseSerializedItemInstanceService serializedItemInstanceService,
            IDailyUseSerializedItemInstanceCommentService serializedItemInstanceCommentService,
            IRestockEventService eventService,
            IGoodsReceivedEventService goodsReceivedEventService,
            IOverstockingService overstockingService,
            IDailyUseItemDeviceAssignmentService deviceAssignmentService,
            IItemActionService itemActionService,
            IItemActionListService itemActionListService,
            IItemNotificationService notificationService,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            IVendorSettingsRepository vendorSettings,
            RestockContext restockContext,
            ObjectCopier copier)
        {
            _quantityService = quantityService;
            _serializedItemInstanceService = serializedItemInstanceService;
            _serializedItemInstanceCommentService = serializedItemInstanceCommentService;
            _eventService = eventService;
            // The repository is used directly for internal-vendor checks, for
            // ServiceVendorHelper.Update and for the restock-without-order vendor filter.
            _vendorSettingsRepository = vendorSettings;
            _notificationService = notificationService;
            _goodsReceivedEventService = goodsReceivedEventService;
            _overstockingService = overstockingService;
            _deviceAssignmentService = deviceAssignmentService;
            _itemActionService = itemActionService;
            _itemActionListService = itemActionListService;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _restockContext = restockContext;
            _copier = copier;
        }

        /// <summary>
        /// With a null view no price, unit, line reference or purchase fields are set on the event
        /// and no goods-received event is written.
        /// </summary>
        public IEnumerable<Restock> Add(Restock entity, SerializedItemInstanceView[] serializedItemInstances, string transactionId)
        {
            return Add(entity, serializedItemInstances, null, transactionId);
        }

        public IEnumerable<Restock> Add(Restock entity, SerializedItemInstanceView[] serializedItemInstances, ItemActionView view, string transactionId)
        {
            // Its Quantity is the stock before this restock and is read again for every split item
            // below.
            var locationViewItem = _restockContext.GetItemLocationAssignment(entity.DeviceId, entity.ItemId, entity.StockLocationId, entity.LocationRule);
            var itemDeviceAssignment = _restockContext.GetItemDeviceAssignment(entity.DeviceId, entity.ItemId);

            var vendorItemId = locationViewItem.Item.VendorItem?.VendorId;
            // Vendor precedence: the entity's own vendor, then the vendor of the view's action
            // list, then the item's vendor item.
            var vendorId = entity.VendorId ?? _restockContext.GetItemActionList(view?.ItemActionListId)?.VendorId ?? vendorItemId;

            var businessVendor = _restockContext.GetVendorSettings(vendorId);
            // businessVendor is the chosen vendor and drives currency conversion and purchase
            // currency; vendor is always the item's own vendor; both go into the event fill.
            var vendor = _restockContext.GetVendorSettings(vendorItemId);
            var settings = _restockContext.GetSettings();

            // The entity gets a fresh id, and each split item gets its own id on the next line, so
            // returned items never share an id with the input.
            entity.Id = Guid.NewGuid().ToString();

            var result = new List<Restock>();

            var totalQuantity = 0;

            // Each element of the split (one per serial number for serialized restocks) is stored,
            // evented and returned on its own.
            foreach (var item in entity.SplitAndCloneBySerialNumbersIfAny(_copier))
            {
                item.Id = Guid.NewGuid().ToString();

                var allowedQuantity = 0;

                // Example: location holds 5, item quantity 3, so 8 is passed to UpdateQuantity as
                // the new quantity; serialized or non-positive items pass 0.
                if (item.Quantity > 0 && string.IsNullOrEmpty(item.SerialNumber))
                {
                    // if individual item, logic are handled in the following update quantity
                    allowedQuantity = locationViewItem.Quantity + item.Quantity;
                }

                // The postfix increment offsets the base by the number of split items already
                // handled, so three serial clones on a location of 5 record 5, 6 and 7.
                var newQuantityBeforeTransaction = locationViewItem.Quantity + totalQuantity++;

                _quantityService.UpdateQuantity(locationViewItem, allowedQuantity,
                    ChangeReason.ItemService, item.LotNumber);

                // Matches on item and serial number; SingleOrDefault throws if more than one
                // instance view matches.
                var serializedItemInstance = serializedItemInstances?.SingleOrDefault(instance => (instance.ItemId == item.ItemId) && (instance.SerialNumber == item.SerialNumber));

                if (serializedItemInstance != null)
                {
                    serializedItemInstance.StockLocationId = item.StockLocationId;
                    // After service or calibration the instance is stamped as serviced now, and
                    // its status comes from the item's restock-from-service setting.
                    if (entity.ItemActionType == ItemActionType.Service || entity.ItemActionType == ItemActionType.Calibration)
                    {
                        serializedItemInstance.LastService = DateTimeOffset.Now;
                        serializedItemInstance.InstanceStatus =
                            RuleHelper.GetInstanceStatusFromServiceRestockType(locationViewItem.Item.ServiceCalibration.RestockFromServiceAs);
                    }

                    // Usage counters are cleared so the returned instance starts with no recorded
                    // use.
                    serializedItemInstance.TimeFirstUse = null;
                    serializedItemInstance.NumberOfTimesUsed = null;
                    serializedItemInstance.PickedSeconds = null;
                    serializedItemInstance.ToolLifeConsumed = null;

                    // The stored instance is returned so its Id can be set on each comment before
                    // the comment is added.
                    var created = _serializedItemInstanceService.AddOrUpdate(serializedItemInstance);

                    if (serializedItemInstance.Comments != null)
                    {
                        foreach (var comment in serializedItemInstance.Comments)
                        {
                            comment.EntityId = created.Id;
                            _serializedItemInstanceCommentService.Add(comment);
                        }
                    }
                }

                // AddToServiceList returns without change unless the item's service vendor is
                // internal, so this only queues items for internal service.
                if (locationViewItem.Rule == LocationAssignmentRule.Undefined
                    || serializedItemInstance?.InstanceStatus == SerializedInstanceStatus.Expired)
                {
                    // Add to ServiceList if doesn't have Assignments
                    AddToServiceList(item, locationViewItem.Item);
                }

                // create and insert event
                var servicePriceUnit = locationViewItem.Item.ServiceCalibration?.Price ?? 0;

                decimal totalPriceUnit;

                // Outside ServiceRestock, the unit price is the service price converted through
                // the business vendor's currency ratios; ServiceRestock uses the item's standard
                // cost, or 0.
                if (entity.ItemActionType != ItemActionType.ServiceRestock)
                {
                    totalPriceUnit = CurrencyConversion.ToSystem(businessVendor?.CurrencyRationFrom, businessVendor?.CurrencyRationTo, servicePriceUnit);
                }
                else
                {
                    totalPriceUnit = locationViewItem.Item.StandardCost ?? 0;
                }

                // For Service the purchased quantity stays in dispense units instead of being
                // converted to purchase units.
                var purchaseQuantityIsServiceLevel = entity.ItemActionType == ItemActionType.Service;

                // Custom field definitions and the item's values are fetched again for every split
                // item.
                var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
                var sfiItemCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFields);
                var customFieldValues = itemDeviceAssignment.Item.GetSFIItemCustomFieldValues(legacyCustomFields);

                var restockEvent =
                    new RestockEvent().FillEventFromItemActionEntity(item, EventType.StockInSerialized, itemDeviceAssignment,
                        locationViewItem, businessVendor, vendor, settings, sfiItemCustomFields, customFieldValues);

                if (view != null)
                {
                    // A given view total is prorated by quantity: TotalPrice 100 over
                    // TotalQuantity 10 with item quantity 3 gives 30; otherwise unit price times
                    // quantity.
                    restockEvent.TotalPrice = view.TotalPrice == null ? totalPriceUnit * item.Quantity : view.TotalPrice.Value / view.TotalQuantity * item.Quantity;
                    restockEvent.UnitOfMeasure = view.Units?.DispenseUnit?.ToString();
                    restockEvent.LineReference = view.LineReference;

                    decimal? purchasedQuantity;

                    // Purchase fields are filled only for order restocks and services.
                    if (entity.ItemActionType == ItemActionType.OrderRestock || entity.ItemActionType == ItemActionType.Service)
                    {
                        // For OrderRestock the dispense quantity is converted through the view's
                        // Units; if Units is null the purchased quantity is null.
                        purchasedQuantity = purchaseQuantityIsServiceLevel ? item.Quantity : view.Units?.FromDispenseQuantity(item.Quantity);

                        // A given purchase total is prorated by purchased quantity:
                        // PurchaseTotalPrice 50 over TotalQuantity 10 with 2 purchased gives 10.
                        restockEvent.PurchaseTotalPrice = view.PurchaseTotalPrice == null
                            ? servicePriceUnit * item.Quantity
                            : view.PurchaseTotalPrice.Value / view.TotalQuantity * purchasedQuantity;

                        restockEvent.PurchaseTotalGrossPrice = view.PurchaseTotalGrossPrice / view.TotalQuantity * item.Quantity;
                        restockEvent.PurchaseUnitOfMeasure = purchaseQuantityIsServiceLevel ? view.Units?.DispenseUnit?.ToString() : view.Units?.PurchaseUnit?.ToString();
                        restockEvent.PurchasedQuantity = purchasedQuantity;
                        // Missing vendor currency settings fall back to the system settings.
                        restockEvent.PurchaseCurrency = businessVendor?.Currency ?? settings.Currency;
                        restockEvent.PurchaseCurrencyPosition = businessVendor?.CurrencyPosition?.ToString() ?? settings.CurrencyPosition;
                    }
                }

                // Type is compared as a string; an empty Type counts as the order/service-restock
                // case.
                var isService = new[] { ItemActionType.OrderRestock.ToString(), ItemActionType.ServiceRestock.ToString() }.Contains(entity.Type) || string.IsNullOrEmpty(entity.Type);

                // In the order/service-restock case ServiceType is null and OrderCode is the
                // vendor order code; otherwise both come from the item's service calibration.
                restockEvent.ServiceType = isService ? null : locationViewItem.Item.HasServiceCalibration ? locationViewItem.Item.ServiceCalibration?.Type?.ToString() : null;
                restockEvent.OrderCode = isService ? itemDeviceAssignment.Item.VendorItem?.OrderCode : locationViewItem.Item.ServiceCalibration?.Code;
                restockEvent.Currency = settings.Currency;
                restockEvent.CurrencyPosition = settings.CurrencyPosition;
                restockEvent.TransactionId = transactionId;
                restockEvent.QuantityBeforeTransaction = newQuantityBeforeTransaction;
                // The instance's lot number wins over the entity's.
                restockEvent.LotNumber = serializedItemInstance?.LotNumber ?? item.LotNumber;
                ServiceVendorHelper.Update(restockEvent, locationViewItem.Item, businessVendor, _vendorSettingsRepository);

                _eventService.Insert(restockEvent);

                // A goods-received event is written only while the view's restocked quantity
                // exceeds its received quantity; if either is null the comparison is false and
                // none is written.
                if (view != null && view.RestockedQuantity > view.ReceivedQuantity)
                {
                    var goodsReceivedEvent =
                        new GoodsReceivedEvent().FillEventFromItemActionEntity(
                            item, EventType.GoodsReceived, itemDeviceAssignment, locationViewItem, businessVendor, vendor, settings, sfiItemCustomFields, customFieldValues);

                    goodsReceivedEvent.OrderCode = isService ?
                        locationViewItem.Item.VendorItem?.OrderCode : locationViewItem.Item.ServiceCalibration?.Code;

                    goodsReceivedEvent.ServiceType = isService ? null :
                        locationViewItem.Item.HasServiceCalibration ? locationViewItem.Item.ServiceCalibration?.Type?.ToString() : null;

                    // Example: restocked 8, received 5, item quantity 4 gives 3, so receipts never
                    // pass the restocked total.
                    goodsReceivedEvent.Quantity = Math.Min(item.Quantity,
                        (view.RestockedQuantity ?? 0) - (view.ReceivedQuantity ?? 0));

                    goodsReceivedEvent.TotalPrice = view.TotalPrice == null ? totalPriceUnit * goodsReceivedEvent.Quantity : view.TotalPrice.Value / view.TotalQuantity * goodsReceivedEvent.Quantity;

                    goodsReceivedEvent.Currency = settings.Currency;
                    goodsReceivedEvent.CurrencyPosition = settings.CurrencyPosition;
                    goodsReceivedEvent.LineReference = view.LineReference;
                    goodsReceivedEvent.LotNumber = serializedItemInstance?.LotNumber ?? item.LotNumber;
                    ServiceVendorHelper.Update(goodsReceivedEvent, locationViewItem.Item, businessVendor, _vendorSettingsRepository);

                    if (entity.ItemActionType == ItemActionType.OrderRestock || entity.ItemActionType == ItemActionType.Service)
                    {
                        decimal? purchasedQuantity = purchaseQuantityIsServiceLevel ? goodsReceivedEvent.Quantity :
                                view.Units?.FromDispenseQuantity(goodsReceivedEvent.Quantity);

                        // Prorated as in the restock event, but using the goods-received quantity
                        // instead of the item quantity.
                        goodsReceivedEvent.PurchaseTotalPrice = view.PurchaseTotalPrice == null ? servicePriceUnit * goodsReceivedEvent.Quantity :
                            view.PurchaseTotalPrice.Value / view.TotalQuantity * purchasedQuantity;
                        goodsReceivedEvent.PurchaseTotalGrossPrice = view.PurchaseTotalGrossPrice / view.TotalQuantity * goodsReceivedEvent.Quantity;
                        goodsReceivedEvent.PurchaseCurrency = businessVendor?.Currency ?? settings.Currency;
                        goodsReceivedEvent.PurchaseCurrencyPosition = businessVendor?.CurrencyPosition?.ToString() ?? settings.CurrencyPosition;
                        goodsReceivedEvent.PurchaseUnitOfMeasure = purchaseQuantityIsServiceLevel ? view.Units?.DispenseUnit?.ToString() : view.Units?.PurchaseUnit?.ToString();
                        goodsReceivedEvent.PurchasedQuantity = purchasedQuantity;
                    }

                    _goodsReceivedEventService.Insert(goodsReceivedEvent);
                    // Raising ReceivedQuantity on the shared view shrinks the outstanding amount
                    // seen by later split items and later Add calls for the same action.
                    view.ReceivedQuantity += goodsReceivedEvent.Quantity;
                }

                // The result holds the split clones, not the original entity.
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Returns the action views of the input, changed in place by Add and UpdateQuantities; the
        /// Select re-reads pairs when the result is enumerated.
        /// </summary>
        public IEnumerable<ItemActionView> AddMany(IEnumerable<ActionRestockTriplet> pairs, SerializedItemInstanceView[] serializedItemInstances, string transactionId)
        {
            var settingsView = _restockContext.GetSettings();

            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var sfiItemCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFields);

            foreach (var group in pairs.GroupBy(x => x.ItemAction.ItemId))
            {
                // Both sums are taken before any Add call raises ReceivedQuantity, so they reflect
                // the views as passed in; DefaultIfEmpty makes an all-null group sum to 0.
                var receivedQuantity = group.Where(x => x.ItemAction.ReceivedQuantity != null).Select(x => x.ItemAction.ReceivedQuantity.Value).DefaultIfEmpty().Sum();
                var restockedQuantity = group.Where(x => x.ItemAction.RestockedQuantity != null).Select(x => x.ItemAction.RestockedQuantity.Value).DefaultIfEmpty().Sum();

                foreach (var triplet in group)
                {
                    // Example: TotalQuantity 10, RestockedQuantity 9, NotReceivedQuantity 2 gives
                    // 11, which is more than ordered, so the overstocking handler runs; any null
                    // operand skips it.
                    if (triplet.Type == ItemActionType.OrderRestock)
                    {
                        var totalQty = triplet.ItemAction.TotalQuantity;
                        var restockableQty = triplet.ItemAction.RestockedQuantity + triplet.ItemAction.NotReceivedQuantity;

                        // Overstocking case - handle extra received items
                        if (totalQty < restockableQty)
                        {
                            _overstockingService.HandleOverstocking(triplet.ItemAction, sfiItemCustomFields, legacyCustomFields);
                        }
                    }


                    foreach (var item in triplet.Entities)
                    {
                        // The triplet's action is the view, so every entity of the triplet shares
                        // and updates one ReceivedQuantity.
                        Add(item, serializedItemInstances, triplet.ItemAction, transactionId);
                    }

                    // Called once per triplet, after all its entities have been added.
                    _itemActionService.UpdateQuantities(triplet.ItemAction);
                }

                if (receivedQuantity < restockedQuantity)
                {
                    // With non-negative sums this equals the shortfall: restocked 10, received 6
                    // gives 4.
                    var notSpecifiedReceivedQty = (decimal)Math.Min(restockedQuantity, restockedQuantity - receivedQuantity);

                    var unit = group.First().ItemAction.Units;
                    var unitOfMeasure = unit?.DispenseUnit?.ToString();

                    // When any triplet is an order, the shortfall is converted to purchase units
                    // and labelled with the first triplet's purchase unit.
                    if (group.Any(x => x.Type == ItemActionType.OrderRestock))
                    {
                        notSpecifiedReceivedQty = group.First().ItemAction.Units.FromDispenseQuantity((int)notSpecifiedReceivedQty);

                        unitOfMeasure = group.First().ItemAction.Units.PurchaseUnit?.ToString();
                    }

                    // The notification names the item, the first triplet's device, the current
                    // user and the company name.
                    _notificationService.SendEmailItemNotification(group.Key,
                        group.Select(x => x.ItemAction.DeviceId).FirstOrDefault(),
                        notSpecifiedReceivedQty, unitOfMeasure, "Goods Received", UserExtensions.GetUserName(Thread.CurrentPrincipal), settingsView.CompanyName);
                }

                if (group.Any(x => x.Type == ItemActionType.Service || x.Type == ItemActionType.Calibration))
                {
                    // Reports the whole restocked sum for the item, with no unit and no company
                    // name.
                    _notificationService.SendEmailItemNotification(group.Key,
                        group.Select(x => x.ItemAction.DeviceId).FirstOrDefault(),
                        restockedQuantity, null, "Restock From Service", UserExtensions.GetUserName(Thread.CurrentPrincipal), null);
                }
            }

            return pairs.Select(x => x.ItemAction);
        }

        /// <summary>
        /// Iterator: nothing runs until the result is enumerated, and the passed location views and
        /// action views are changed as elements are produced.
        /// </summary>
        public IEnumerable<ActionRestockTriplet> Transform(ItemLocationForRestockView[] locationViews, ItemActionForRestockQuantity[] itemActionQuantities, SerializedItemInstanceView[] serializedInstances, string deviceId)
        {
            // ItemActionListId is carried only for order lists; Type is the list's business type
            // rather than the raw action type.
            Restock BuildTriplet(ItemActionListView list, ItemActionView itemActionView, ItemLocationForRestockView view, int quantity, ICollection<string> serialNumbers) =>
                new Restock
                {
                    UserName = UserExtensions.GetUserName(Thread.CurrentPrincipal),
                    ItemId = view.ItemId,
                    StockLocationId = view.LocationId,
                    LocationRule = view.LocationRule,
                    DeviceId = deviceId,
                    Quantity = quantity,
                    SerialNumbers = serialNumbers,
                    ItemActionType = list.Type,
                    ItemActionListId = list?.IsOrder() == true ? list?.ItemActionListId : null,
                    Reference = list?.Reference,
                    OrderCode = itemActionView.OrderCode,
                    Type = list.GetBusinessType(),
                    VendorId = list?.VendorId,
                    LineReference = itemActionView.LineReference,
                    LotNumber = view.LotNumber
                };

            var allActionIds = itemActionQuantities.Select(x => x.ItemActionId);

            var itemActionViews = _itemActionService.GetViews(allActionIds.ToArray()).ToArray();

            // All actions are treated as one list, the list of the first returned view; First
            // throws when no views come back.
            var itemActionList = _restockContext.GetItemActionList(itemActionViews.First().ItemActionListId);

            // Each group of location views gets one of three handling paths below, chosen by its
            // serialized flag and the list type.
            var pairs = locationViews.GroupBy(x => new { x.ItemId, x.IsSerialized, x.LocationRule });

            foreach (var group in pairs)
            {
                // Non-serialized service restock: location quantities are spread over open actions
                // of the list for this item.
                if (!group.Key.IsSerialized && itemActionList.Type == ItemActionType.ServiceRestock)
                {
                    var locationViewItems = group.ToArray();

                    // Keeps actions for this device or none, with a matching rule (NotAssigned
                    // also matches a null rule) and a positive open amount, highest rule first.
                    var itemActions = _restockContext.GetItemActions(itemActionList.Id, group.Key.ItemId)
                        .Where(x => (x.DeviceId == null || x.DeviceId == deviceId) && (x.Rule == @group.Key.LocationRule || (@group.Key.LocationRule == LocationAssignmentRule.NotAssigned && x.Rule == null)) && x.AvailableQuantity.GetValueOrDefault() - x.RestockedQuantity.GetValueOrDefault() > 0)
                        .OrderByDescending(x => x.Rule)
                        .ToArray();

                    foreach (var itemActionView in itemActions)
                    {
                        // Recomputed per action because the location views are drawn down below.
                        var quantity = locationViewItems.Sum(x => (int?)x.Quantity) ?? 0;

                        var availableQuantity = itemActionView.AvailableQuantity ?? 0;
                        var restockedQuantity = itemActionView.RestockedQuantity ?? 0;
                        if (quantity == 0)
                        {
                            // there are no free location items, ignore actionItem
                            break;
                        }

                        // Example: available 10, restocked 4, location quantity left 3 gives 3.
                        var qty = Math.Min(availableQuantity - restockedQuantity, quantity);

                        var list = new List<Restock>();

                        // Draws from the location views in order: qty 5 over views holding 2 and 4
                        // takes 2 then 3, lowering each view and raising the action's restocked
                        // amount.
                        foreach (var view in locationViewItems)
                        {
                            var diff = Math.Min(qty, view.Quantity);
                            if (diff > 0)
                            {
                                list.Add(BuildTriplet(itemActionList, itemActionView, view, diff, null));
                                view.Quantity -= diff;
                                itemActionView.RestockedQuantity += diff;

                                qty -= diff;
                                if (qty == 0)
                                {
                                    break;
                                }
                            }
                        }

                        yield return new ActionRestockTriplet(itemActionView, list, itemActionList.Type);
                    }

                    continue;
                }

                // Non-serialized items on other lists, and serialized items on order lists, are
                // matched to the requested action quantities.
                if (!group.Key.IsSerialized || (group.Key.IsSerialized && itemActionList.Type == ItemActionType.OrderRestock))
                {
                    // Target per action is what was already restocked plus what this call
                    // restocks; ToDictionary throws on a repeated action id.
                    var quantityByAction = itemActionQuantities.ToDictionary(x => x.ItemActionId, y => y.RestockedQuantity + y.Quantity);
                    var locationViewItems = group.ToArray();

                    //  an item can receive more than once.
                    for (var i = 0; i < locationViewItems.Length; i++)
                    {
                        var locationViewItem = locationViewItems[i];
                        // Actions for the item are filled by earliest requested delivery date,
                        // then line number.
                        var actions = itemActionViews.Where(x => x.ItemId == locationViewItem.ItemId).OrderBy(x => x.RequestedDeliveryDate).ThenBy(x => x.LineNumber);

                        foreach (var item in actions)
                        {
                            // A null RestockedQuantity never counts as reaching the target here.
                            if (item.RestockedQuantity >= quantityByAction[item.Id] || locationViewItem.Quantity <= 0)
                            {
                                // this item shouldn't be restock - no more to restock assigned to this action
                                continue;
                            }

                            // Example: target 8, restocked 5, location quantity 6 gives 3.
                            var qty = Math.Min(quantityByAction[item.Id] - item.RestockedQuantity.GetValueOrDefault(),
                                locationViewItem.Quantity);

                            // Every instance of the item is attached, regardless of which location
                            // it belongs to.
                            var serialNumbers = serializedInstances?.Where(x => x.ItemId == locationViewItem.ItemId).Select(x => x.SerialNumber).ToArray();

                            var list = new List<Restock> { BuildTriplet(itemActionList, item, locationViewItem, qty, serialNumbers) };

                            // The updates below run only when the consumer asks for the next
                            // element, so the yielded view still shows the old RestockedQuantity
                            // until then.
                            yield return new ActionRestockTriplet(item, list, itemActionList.Type);

                            item.RestockedQuantity += qty;
                            locationViewItem.Quantity -= qty;
                        }
                    }

                    continue;
                }

                // Remaining case, serialized items off order lists: one triplet per instance of
                // the group's item, each restocking quantity 1.
                foreach (var instance in serializedInstances.Where(x => x.ItemId == group.First().ItemId))
                {
                    // Single throws unless exactly one action of the list matches the serial
                    // number and device.
                    var action = _restockContext.GetItemActions(itemActionList.Id, instance.ItemId)
                        .Single(x => x.SerialNumber == instance.SerialNumber && (x.DeviceId == null || x.DeviceId == deviceId));

                    // Prefers the location view at the instance's stock location, else the group's
                    // first view.
                    var locView = group.FirstOrDefault(x => x.LocationId == instance.StockLocationId) ?? group.First();

                    action.RestockedQuantity = action.RestockedQuantity.GetValueOrDefault() + 1;

                    yield return new ActionRestockTriplet(action, new[] { BuildTriplet(itemActionList, action, locView, 1, new List<string> { instance.SerialNumber }) }, itemActionList.Type);
                }
            }
        }

        public IQueryable<Item> ItemsAvailableForRestockWithoutOrder(string deviceId)
        {
            // Vendor ids are loaded once into an array that the device query is filtered against.
            var allowedVendorIds = _vendorSettingsRepository.Get().Where(x => x.IsRestockWithoutOrderAllowed).Select(x => x.Id).ToArray();

            // Keeps items from those vendors plus all assemblies; Distinct removes items assigned
            // more than once.
            return _deviceAssignmentService.GetEntitiesIncludedViews(deviceId)
                .Where(x => allowedVendorIds.Contains(x.Item.VendorItem.VendorId) || x.Item.IsAssembly)
                .Where(x => x.DeviceId == deviceId)
                .Select(x => x.Item)
                .Distinct();
        }

        private void AddToServiceList(Restock restock, Item item)
        {
            // A missing service vendor gives a null IsInternal, which is not true, so nothing is
            // queued.
            if (!item.HasServiceCalibration || _vendorSettingsRepository.Get(item.ServiceCalibration.ServiceVendorId)?.IsInternal != true)
            {
                return;
            }

            var list = _itemActionListService.GetOrAddServiceList(restock.DeviceId, item);
            // Gets or creates the device's service list and its action line for this item and
            // serial number.
            var action = _itemActionService.GetOrAddActionListItem(list, item, restock.SerialNumber);

            // Serialized restocks add 1 per instance; others add the full quantity, so 3
            // non-serialized units add 3.
            action.TotalQuantity += string.IsNullOrEmpty(restock.SerialNumber) ? restock.Quantity : 1;
            _itemActionService.UpdateQuantities(action);
        }

        /// <summary>
        /// Without a SerialNumber the entity itself is returned; otherwise one copy is made per
        /// entry in SerialNumbers.
        /// </summary>
        private IReadOnlyCollection<Restock> SplitAndCloneBySerialNumbersIfAny(Restock entity, SerializedItemInstanceView[] serializedItemInstances)
        {
            if (string.IsNullOrEmpty(entity.SerialNumber))
            {
                return new[] { entity };
            }

            return entity.SerialNumbers.Select(serialNumber =>
            {
                var copied = new Restock();

                // All properties are copied first, then serial number and quantity are overwritten
                // so each copy stands for one unit.
                _copier.CopyProperties(entity, copied);

                copied.SerialNumber = serialNumber;
                copied.Quantity = 1;

                return copied;
            }).ToArray();
        }

    }

}
