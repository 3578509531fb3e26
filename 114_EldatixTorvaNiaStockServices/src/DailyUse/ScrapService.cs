#region using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Extensions;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

#endregion

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// Builds scrap records from not-received quantities and picks, and raises priced scrap order
    /// quantity events.
    /// </summary>
    public class ScrapService : IScrapService
    {
        private readonly IPickRepository _pickRepository;
        private readonly IReturnedQuantityRepository _returnedQuantityRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IScrapEventService _scrapEventService;
        private readonly IUsageCostEventService _usageCostEventService;
        private readonly IDailyUseItemDeviceAssignmentService _itemDeviceAssignmentService;
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
        private readonly ObjectCopier _copier;
        private readonly IItemActionService _itemActionService;
        private readonly IItemNotificationService _notificationService;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly IItemActionListService _itemActionListService;
        private readonly IScrapOrderQuantityEventService _scrapOrderQuantityEventService;
        private readonly ISettingsViewRepository _settings;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;

        public ScrapService(IPickRepository pickRepository,
                            IReturnedQuantityRepository returnedQuantityRepository,
                            IItemRepository itemRepository,
                            IDeviceRepository deviceRepository,
                            IScrapEventService scrapEventService,
                            IScrapOrderQuantityEventService scrapOrderQuantityEventService,
                            IUsageCostEventService usageCostEventService,
                            IDailyUseItemDeviceAssignmentService itemDeviceAssignmentService,
                            IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService,
                            IItemActionService itemActionService,
                            IItemActionListService itemActionListService,
                            IItemNotificationService notificationService,
                            IVendorSettingsRepository vendorSettingsRepository,
                            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
                            ISettingsViewRepository settings,
                            ObjectCopier copier)
        {
            _pickRepository = pickRepository;
            _returnedQuantityRepository = returnedQuantityRepository;
            _itemRepository = itemRepository;
            _deviceRepository = deviceRepository;
            _scrapEventService = scrapEventService;
            _scrapOrderQuantityEventService = scrapOrderQuantityEventService;
            _usageCostEventService = usageCostEventService;
            _itemDeviceAssignmentService = itemDeviceAssignmentService;
            _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            _itemActionService = itemActionService;
            _itemActionListService = itemActionListService;
            _notificationService = notificationService;
            _vendorSettingsRepository = vendorSettingsRepository;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _settings = settings;
            _copier = copier;
        }
        
        /// <summary>
        /// Deferred iterator: nothing is looked up or checked until the result is enumerated. Pairs
        /// from earlier views may already have been consumed when a later view throws. Views with a
        /// zero NotReceivedQuantity produce no pairs.
        /// </summary>
        public IEnumerable<ActionScrapPair> Transform(
            ItemActionScrapQuantityView[] views,
            string deviceId)
        {
            foreach (var view in views)
            {
                if (view.NotReceivedQuantity != 0)
                {
                    var itemActions = new List<ItemActionView>();

                    if (view.SerialNumbers?.Any() == true)
                    {
                        foreach (var serialNumber in view.SerialNumbers)
                        {
                            // SingleOrDefault throws when two actions in the list share the
                            // serial. No match adds null, which is caught below.
                            itemActions.Add(_itemActionService
                                .GetViews(view.ItemActionListId, view.ItemId)
                                .SingleOrDefault(x => x.SerialNumber == serialNumber));

                            // Stops once as many serials are matched as are not received: quantity
                            // 2 with serials A, B, C scraps only A and B. A negative quantity, or
                            // one above the serial count, never matches, so every serial is used.
                            if (itemActions.Count == view.NotReceivedQuantity)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        itemActions.Add(_itemActionService.GetView(view.Id));
                    }

                    // Checked before any pair of this view is yielded, so a view never yields only
                    // part of its actions.
                    if (itemActions.Contains(null))
                    {
                        throw new InvalidOperationException("ItemAction not found for scrapping quantity.");
                    }

                    var list = _itemActionListService.GetView(view.ItemActionListId);

                    foreach (var itemAction in itemActions)
                    {
                        // The action's own not-received count is raised before the pair is
                        // yielded, so the caller gets the action already adjusted. With serials
                        // each matched action gets 1, so three serials add 1 to each of three
                        // actions; otherwise the one action gets the whole quantity.
                        itemAction.NotReceivedQuantity = itemAction.NotReceivedQuantity.GetValueOrDefault() +
                            (view.SerialNumbers?.Any() == true ? 1 : view.NotReceivedQuantity);

                        yield return new ActionScrapPair(
                            itemAction,
                            new Scrap
                            {
                                ItemActionListId = list?.IsOrder() == true ? list.ItemActionListId : null,
                                TotalPrice = itemAction.TotalPrice,
                                Reference = list?.Reference,
                                ItemActionType = list?.Type,
                                Reason = view.Reason,
                                UserName = Thread.CurrentPrincipal.GetUserName(),
                                ItemId = itemAction.ItemId,
                                DeviceId = deviceId,
                                Quantity = view.SerialNumbers?.Any() == true ? 1 : view.NotReceivedQuantity,
                                SerialNumbers = view.SerialNumbers?.Any() == true
                                    ? new[] { itemAction.SerialNumber }
                                    : view.SerialNumbers,
                                VendorId = list?.VendorId
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Fills the given scraps in place and returns the same collection.
        /// </summary>
        public IReadOnlyCollection<Scrap> Transform(
            IReadOnlyCollection<Scrap> scraps,
            string deviceId)
        {
            // One query loads every pick the batch needs.
            var pickIds = scraps.Where(x => x.PickId != null).Select(x => x.PickId).ToArray();
            var picks = _pickRepository
                .Get()
                .Where(p => pickIds.Contains(p.Id))
                .ToDictionary(x => x.Id);

            // Read once, so every scrap in the batch carries the same user and role.
            var userName = Thread.CurrentPrincipal.GetUserName();
            var userRole = Thread.CurrentPrincipal.GetRole();

            foreach (var scrap in scraps)
            {
                // A scrap with no pick id, or whose pick is not found, has its item, serial, lot
                // and cost allocation set to null, overwriting any values it came with.
                var pick = scrap.PickId != null && picks.ContainsKey(scrap.PickId)
                    ? picks[scrap.PickId]
                    : null;

                scrap.ItemId = pick?.ItemId;
                scrap.SerialNumber = pick?.SerialNumber;
                // A single pick gives at most one group and so at most one path.
                scrap.CostAllocationPath = pick == null
                    ? null
                    : new[] {pick}
                        .GroupBy(x => x.CostAllocations.GetKey())
                        .CreateCostAllocationsPaths()
                        ?.FirstOrDefault();

                scrap.UserName = userName;
                scrap.UserGroupName = userRole;
                scrap.DeviceId = deviceId;
                scrap.LotNumber = pick?.LotNumber;
            }

            return scraps;
        }
        private void CreateScrapOrderQuantityEvent(Scrap scrapCloned, Scrap entity, ItemDeviceAssignmentView deviceAssignment,
            SettingsView settingsView, ItemActionView itemActionView, string instanceLotNumber, IReadOnlyDictionary<string, CustomFieldView> customFields, string [] legacyCustomFields)
        {
            var vendorId = entity.VendorId;

            // Without a vendor on the entity, the vendor of the item action list is used;
            // itemActionView must then be non-null.
            if (vendorId == null)
            {
                var itemAction = _itemActionListService.GetView(itemActionView.ItemActionListId);
                vendorId = itemAction?.VendorId;
            }

            var itemActionvendor = _vendorSettingsRepository.Get(vendorId);

            var deviceVendorId = deviceAssignment.Item.VendorItem?.VendorId;
            VendorSettings deviceVendor = null;
            if (deviceVendorId != null)
            {
                // When both ids match, the settings already loaded are reused.
                deviceVendor = deviceVendorId == vendorId
                    ? itemActionvendor
                    : _vendorSettingsRepository.Get(deviceVendorId);
            }
            
            var serviceCustomFieldValues = deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyCustomFields);

            // A missing service calibration price counts as zero, so the totals become zero.
            var purchaseUnitPrice = deviceAssignment.Item.ServiceCalibration?.Price ?? 0m;
            var convertedPrice = CurrencyConversion.ToSystem(itemActionvendor?.CurrencyRationFrom, itemActionvendor?.CurrencyRationTo, purchaseUnitPrice);

            var scrapEvent = new ScrapOrderQuantityEvent().FillEvent(scrapCloned, EventType.ScrapOrderQuantity,
                deviceAssignment, null, itemActionvendor, deviceVendor, settingsView, customFields, serviceCustomFieldValues);

            scrapEvent.OrderCode = deviceAssignment.Item.ServiceCalibration?.Code;
            scrapEvent.ServiceType = deviceAssignment.Item.ServiceCalibration?.Type?.ToString();
            scrapEvent.Reason = scrapCloned.Reason;
            scrapEvent.OrderReference = scrapCloned.Reference;
            scrapEvent.OrderId = scrapCloned.ItemActionListId;
            scrapEvent.AcquisitionType = scrapCloned.ItemActionType.GetBusinessType();
            scrapEvent.Currency = settingsView.Currency;
            scrapEvent.CurrencyPosition = settingsView.CurrencyPosition;

            scrapEvent.LineReference = itemActionView?.LineReference;
            // Uses the price converted into the system currency: unit price 10 and quantity 3 give
            // 30. PurchaseTotalPrice below uses the unconverted price with the vendor's currency.
            scrapEvent.TotalPrice = convertedPrice * entity.Quantity;
            scrapEvent.LotNumber = instanceLotNumber;

            // WithoutLNR leaves all purchase fields unset.
            if (scrapCloned.ItemActionType != ItemActionType.WithoutLNR)
            {
                var isOrder = scrapCloned.ItemActionType == ItemActionType.Purchased;

                // Purchased quantities are taken as given in dispense units, and the unit of
                // measure below matches. Other types are converted to purchase units; without
                // Units both the quantity and the purchase total stay null.
                decimal? notReceivedQuantity = isOrder
                    ? (decimal?) entity.Quantity
                    : itemActionView?.Units?.FromDispenseQuantity(entity.Quantity);

                scrapEvent.PurchaseTotalPrice = purchaseUnitPrice * notReceivedQuantity;
                scrapEvent.PurchaseCurrency = itemActionvendor?.Currency ?? settingsView.Currency;
                scrapEvent.PurchaseCurrencyPosition = itemActionvendor?.CurrencyPosition?.ToString() ??
                                                      settingsView.CurrencyPosition;
                scrapEvent.PurchaseUnitOfMeasure = isOrder
                    ? itemActionView?.Units?.DispenseUnit?.ToString()
                    : itemActionView?.Units?.PurchaseUnit?.ToString();
                scrapEvent.PurchasedQuantity = notReceivedQuantity;
            }

            // Runs before Insert so its changes are stored with the event.
            ServiceVendorHelper.Update(scrapEvent, deviceAssignment.Item, itemActionvendor, _vendorSettingsRepository);
            _scrapOrderQuantityEventService.Insert(scrapEvent);
        }
    }
}
