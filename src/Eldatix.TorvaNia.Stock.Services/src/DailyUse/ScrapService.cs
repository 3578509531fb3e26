/*
 * Turns scrap requests into stored scrap records and the events, quantities and statuses that go
 * with them, along two separate paths. On the order path, the first Transform pairs each
 * not-received quantity with the item action it belongs to and a new Scrap, and AddMany stores
 * those pairs. AddMany groups them by item, writes one scrap order quantity event per serial-split
 * scrap, marks serialized instances scrapped, saves the adjusted action quantities and sends one
 * notice per item. On the pick path, the second Transform fills caller-given scraps from their
 * picks and the current principal, and Add then stores one such scrap with its scrap events, usage
 * cost and returned quantity. The service keeps no state between calls beyond its injected
 * dependencies.
 */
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
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

#endregion

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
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

        /// <summary>
        /// Only stores each dependency as given; nothing is checked or loaded here.
        /// </summary>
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
        /// This is an iterator, so no lookup runs until the result is enumerated. Each enumeration
        /// fetches fresh action views and adds the quantities to those views again. An exception
        /// thrown for one view comes after the pairs for earlier views have already been yielded.
        /// </summary>
        public IEnumerable<ActionScrapPair> Transform(
            ItemActionScrapQuantityView[] views,
            string deviceId)
        {
            foreach (var view in views)
            {
                // A view with a zero quantity yields no pairs. Any other value, negative ones
                // included, goes on.
                if (view.NotReceivedQuantity != 0)
                {
                    var itemActions = new List<ItemActionView>();

                    // With serial numbers, each serial is matched to its own action of the list
                    // and item. SingleOrDefault throws if two actions share a serial.
                    if (view.SerialNumbers?.Any() == true)
                    {
                        foreach (var serialNumber in view.SerialNumbers)
                        {
                            itemActions.Add(_itemActionService
                                .GetViews(view.ItemActionListId, view.ItemId)
                                .SingleOrDefault(x => x.SerialNumber == serialNumber));

                            // Caps the matches at the not-received quantity. With three serials
                            // and a quantity of 2, only the first two serials are used. With fewer
                            // serials than the quantity, all of them are used.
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

                    // A serial with no matching action, or an unknown view Id, gives a null here
                    // and stops the whole enumeration.
                    if (itemActions.Contains(null))
                    {
                        throw new InvalidOperationException("ItemAction not found for scrapping quantity.");
                    }

                    // The list may be null; every use below is null-conditional, so its fields
                    // then stay null.
                    var list = _itemActionListService.GetView(view.ItemActionListId);

                    foreach (var itemAction in itemActions)
                    {
                        // Adds to the action's existing value rather than replacing it. Each
                        // serialized action gets 1, and a plain action gets the whole view
                        // quantity. For example, an existing 2 plus a view quantity of 3 without
                        // serials gives 5.
                        itemAction.NotReceivedQuantity = itemAction.NotReceivedQuantity.GetValueOrDefault() +
                            (view.SerialNumbers?.Any() == true ? 1 : view.NotReceivedQuantity);

                        // The list id is kept only when the list is an order. A serialized scrap
                        // carries quantity 1 and just its action's serial, while an unserialized
                        // one passes on the view's serial numbers, which are null or empty.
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
        /// Changes the given scraps in place and returns the same collection. Picks are loaded in
        /// one query for all pick ids.
        /// </summary>
        public IReadOnlyCollection<Scrap> Transform(
            IReadOnlyCollection<Scrap> scraps,
            string deviceId)
        {
            var pickIds = scraps.Where(x => x.PickId != null).Select(x => x.PickId).ToArray();
            var picks = _pickRepository
                .Get()
                .Where(p => pickIds.Contains(p.Id))
                .ToDictionary(x => x.Id);

            // The user is read once and shared by every scrap.
            var userName = Thread.CurrentPrincipal.GetUserName();
            var userRole = Thread.CurrentPrincipal.GetRole();

            foreach (var scrap in scraps)
            {
                // An unknown or missing pick id leaves pick null. Item, serial, cost allocation
                // path and lot are then set to null, which overwrites any values the caller
                // supplied.
                var pick = scrap.PickId != null && picks.ContainsKey(scrap.PickId)
                    ? picks[scrap.PickId]
                    : null;

                scrap.ItemId = pick?.ItemId;
                scrap.SerialNumber = pick?.SerialNumber;
                // Groups the single pick by its cost allocation key, so at most one path results.
                // FirstOrDefault takes it, or gives null if none is built.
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
        /// <summary>
        /// Stores one scrap transformed from a pick: a scrap event per serial number (or one for
        /// the whole quantity), the usage cost it causes, the returned quantity of the pick and the
        /// scrapped status of a serialized instance.
        /// </summary>
        public void Add(Scrap entity, string transactionId)
        {
            var pick = entity.PickId != null ? _pickRepository.Get(entity.PickId) : null;

            // Every call assigns a new id, but a caller-set CreatedOn is kept.
            entity.Id = Guid.NewGuid().ToString();
            entity.CreatedOn = entity.CreatedOn ?? DateTimeOffset.UtcNow;
            entity.UpdateCostAllocations();

            // An item no longer assigned to the device is described from the item and device
            // themselves.
            var deviceAssignment = _itemDeviceAssignmentService.GetEntitiesIncludedViews(entity.DeviceId)
                                       .SingleOrDefault(x => x.ItemId == entity.ItemId)
                                   ?? CustomFieldsHelper.CreateDeviceAssignmentView(entity.ItemId, entity.DeviceId, _deviceRepository, _itemRepository);

            // Single() throws unless exactly one settings row exists.
            var settings = _settings.Get().Single();
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var customFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFields);
            var customFieldValues = deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyCustomFields);

            // Vendor settings are loaded only when the item has a vendor item with a vendor id.
            // The service vendor settings below are loaded only for items with service
            // calibration.
            var vendorSettings = deviceAssignment.Item.VendorItem?.VendorId != null
                ? _vendorSettingsRepository.Get(deviceAssignment.Item.VendorItem.VendorId)
                : null;
            var serviceVendorSettings = deviceAssignment.Item.HasServiceCalibration
                ? _vendorSettingsRepository.Get(deviceAssignment.Item.ServiceCalibration?.ServiceVendorId)
                : null;

            // Every step in this loop runs once per clone. A scrap split into three serials
            // therefore writes three events and three returned quantities, and updates the pick
            // three times.
            foreach (var cloned in entity.SplitAndCloneBySerialNumbersIfAny(_copier))
            {
                SerializedItemInstanceView instance = null;

                if (!string.IsNullOrEmpty(cloned.SerialNumber))
                {
                    // A picked instance has no stock location.
                    instance = _dailyUseSerializedItemInstanceService
                        .GetEntitiesViews(entity.DeviceId, new[] { cloned.ItemId }, new string[] { null })
                        .SingleOrDefault(x => x.SerialNumber == cloned.SerialNumber);

                    if (instance != null)
                    {
                        // The status is saved before the event is inserted. A serial with no
                        // matching instance is passed over without error.
                        instance.InstanceStatus = SerializedInstanceStatus.Scrapped;
                        _dailyUseSerializedItemInstanceService.AddOrUpdate(instance);
                    }
                }

                // The event is filled from the clone, but cost allocations, reason and return type
                // come from the unsplit entity.
                var scrapEvent = new ScrapEvent()
                    .FillEvent(cloned, EventType.Scrap, deviceAssignment, null, null, vendorSettings, settings, customFields, customFieldValues)
                    .FillCostAllocations(entity.CostAllocations);
                scrapEvent.Reason = entity.Reason;
                scrapEvent.TypeOfReturn = entity.TypeOfReturn;
                scrapEvent.TransactionId = transactionId;
                // The pick's lot number takes precedence over the clone's.
                scrapEvent.LotNumber = pick?.LotNumber ?? cloned.LotNumber;

                // Built only when a pick exists. The pick object is passed in and written back at
                // the end of this iteration.
                var usageCost = pick == null
                    ? null
                    : cloned.UpdatePickAndCreateUsageCostEventIfRequired(pick, null, deviceAssignment, instance, settings,
                        vendorSettings, serviceVendorSettings, customFields, legacyCustomFields, true);

                // Without a usage cost the scrap carries no price.
                scrapEvent.TotalPrice = usageCost?.UsageCost ?? 0;
                scrapEvent.Currency = settings.Currency;
                scrapEvent.CurrencyPosition = settings.CurrencyPosition;
                ServiceVendorHelper.Update(scrapEvent, deviceAssignment.Item, serviceVendorSettings);
                _scrapEventService.Insert(scrapEvent);

                // Inserted after the scrap event and tied to it through LinkedEventId.
                if (usageCost != null)
                {
                    usageCost.LinkedEventId = scrapEvent.Id;
                    _usageCostEventService.Insert(usageCost);
                }

                if (pick != null)
                {
                    // Records the clone's quantity, not the entity's, against the pick.
                    _returnedQuantityRepository.Add(new ReturnedQuantity
                    {
                        DeviceId = entity.DeviceId,
                        Quantity = cloned.Quantity,
                        PickId = pick.Id
                    });

                    _pickRepository.Update(pick, pick.Id);
                }
            }
        }

        /// <summary>
        /// Stores the pairs made by Transform: one priced scrap order quantity event per scrap (per
        /// serial number), the adjusted quantities of each action and one notice per item.
        /// </summary>
        public IEnumerable<ItemActionView> AddMany(IEnumerable<ActionScrapPair> pairs, string deviceId)
        {
            // Settings and custom fields are read once for all pairs.
            var settingsView = _settings.Get().Single();
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var customFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFields);

            // Grouping by item means the device assignment is resolved once per item and one
            // notice is sent per item.
            foreach (var group in pairs.GroupBy(x => x.ItemAction.ItemId))
            {
                var deviceAssignment = _itemDeviceAssignmentService.GetEntitiesIncludedViews(deviceId)
                                           .SingleOrDefault(x => x.ItemId == group.Key)
                                       ?? CustomFieldsHelper.CreateDeviceAssignmentView(group.Key, deviceId, _deviceRepository, _itemRepository);

                foreach (var pair in group)
                {
                    foreach (var scrap in pair.Entities)
                    {
                        // The scrap and each of its clones get separate new ids.
                        scrap.Id = Guid.NewGuid().ToString();

                        foreach (var scrapCloned in scrap.SplitAndCloneBySerialNumbersIfAny(_copier))
                        {
                            scrapCloned.Id = Guid.NewGuid().ToString();

                            // This lookup passes no device and uses FirstOrDefault. It differs
                            // from the device-scoped lookup with SingleOrDefault in Add.
                            var instance = string.IsNullOrEmpty(scrapCloned.SerialNumber)
                                ? null
                                : _dailyUseSerializedItemInstanceService
                                    .GetEntitiesViews(null, new[] { scrapCloned.ItemId })
                                    .FirstOrDefault(x => x.SerialNumber == scrapCloned.SerialNumber);

                            if (instance != null)
                            {
                                instance.InstanceStatus = SerializedInstanceStatus.Scrapped;
                                _dailyUseSerializedItemInstanceService.AddOrUpdate(instance);
                            }

                            // The instance's lot number takes precedence over the scrap's.
                            CreateScrapOrderQuantityEvent(scrapCloned, scrap, deviceAssignment, settingsView, pair.ItemAction,
                                instance?.LotNumber ?? scrap.LotNumber, customFields, legacyCustomFields);
                        }
                    }

                    // Saves the not-received quantity that Transform added to this action view.
                    _itemActionService.UpdateQuantities(pair.ItemAction);
                }

                // The notice quantity is the sum over every scrap in the group. For example, two
                // pairs with scraps of 1 and 3 give 4.
                _notificationService.SendEmailItemNotification(group.Key, deviceId, group.Sum(x => x.Entities.Sum(e => e.Quantity)), null,
                    "Scrap", Thread.CurrentPrincipal.GetUserName(), settingsView.CompanyName);
            }

            // The projection is lazy and enumerates pairs again when read. With a materialized
            // collection it yields the same action views updated above.
            return pairs.Select(x => x.ItemAction);
        }

        /// <summary>
        /// Builds and inserts one scrap order quantity event, priced from the item's service
        /// calibration.
        /// </summary>
        private void CreateScrapOrderQuantityEvent(Scrap scrapCloned, Scrap entity, ItemDeviceAssignmentView deviceAssignment,
            SettingsView settingsView, ItemActionView itemActionView, string instanceLotNumber, IReadOnlyDictionary<string, CustomFieldView> customFields, string [] legacyCustomFields)
        {
            // Uses the scrap's vendor, or falls back to the vendor of the action list.
            var vendorId = entity.VendorId;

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
                // When the item's vendor is the action's vendor, the settings already fetched are
                // reused.
                deviceVendor = deviceVendorId == vendorId
                    ? itemActionvendor
                    : _vendorSettingsRepository.Get(deviceVendorId);
            }
            
            var serviceCustomFieldValues = deviceAssignment.Item.GetSFIItemCustomFieldValues(legacyCustomFields);

            // The unit price is 0 when the item has no service calibration or no price.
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
            // Multiplies by the unsplit entity's quantity, not the clone's. For example, a
            // converted price of 12.5 and an entity quantity of 2 give 25.
            scrapEvent.TotalPrice = convertedPrice * entity.Quantity;
            scrapEvent.LotNumber = instanceLotNumber;

            // Purchase fields are filled only for action types other than WithoutLNR.
            if (scrapCloned.ItemActionType != ItemActionType.WithoutLNR)
            {
                var isOrder = scrapCloned.ItemActionType == ItemActionType.Purchased;

                // A purchased action keeps the scrap quantity as is. Any other type converts it
                // through the action's units and gets null when the units are missing.
                decimal? notReceivedQuantity = isOrder
                    ? (decimal?) entity.Quantity
                    : itemActionView?.Units?.FromDispenseQuantity(entity.Quantity);

                // For example, a unit price of 4 and a quantity of 3 give 12. A null quantity
                // leaves the purchase total null.
                scrapEvent.PurchaseTotalPrice = purchaseUnitPrice * notReceivedQuantity;
                scrapEvent.PurchaseCurrency = itemActionvendor?.Currency ?? settingsView.Currency;
                scrapEvent.PurchaseCurrencyPosition = itemActionvendor?.CurrencyPosition?.ToString() ??
                                                      settingsView.CurrencyPosition;
                // An order reports the dispense unit and any other type reports the purchase unit.
                scrapEvent.PurchaseUnitOfMeasure = isOrder
                    ? itemActionView?.Units?.DispenseUnit?.ToString()
                    : itemActionView?.Units?.PurchaseUnit?.ToString();
                scrapEvent.PurchasedQuantity = notReceivedQuantity;
            }

            // Runs after all fields are set, just before the insert.
            ServiceVendorHelper.Update(scrapEvent, deviceAssignment.Item, itemActionvendor, _vendorSettingsRepository);
            _scrapOrderQuantityEventService.Insert(scrapEvent);
        }
    }
}
