/*
 * Cache of everything a restock operation reads, built on the item and stock-location caches of
 * DailyUseOperationContext. Action lists, item actions, vendor settings, devices and the settings
 * view are each loaded once per context instance and then reused. Null ids return null or an empty
 * list without touching the repositories, because ConcurrentDictionary keys cannot be null.
 * Location and device assignment views are fetched fresh on each call, then filled with the cached
 * item, location or device.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Contexts
{
    public sealed class RestockContext : DailyUseOperationContext
    {
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IDailyUseItemDeviceAssignmentService _dailyUseItemDeviceAssignmentService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IItemActionService _itemActionService;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly ISettingsViewRepository _settingsViewRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly ConcurrentDictionary<string, ItemActionListView> _itemActionLists;
        /// <summary>
        /// Item actions are cached per pair of action list and item, so the same item under two
        /// lists is loaded twice.
        /// </summary>
        private readonly ConcurrentDictionary<(string ActionListId, string ItemId), IReadOnlyCollection<ItemActionView>> _itemActions;
        private readonly ConcurrentDictionary<string, VendorSettings> _vendorSettings;
        private readonly ConcurrentDictionary<string, Device> _devices;

        private SettingsView _settingsView;
        
        public RestockContext(
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IDailyUseItemDeviceAssignmentService dailyUseItemDeviceAssignmentService,
            IItemActionListService itemActionListService,
            IItemActionService itemActionService,
            IDailyUseItemService dailyUseItemService,
            IDailyUseStockLocationService dailyUseStockLocationService,
            IVendorSettingsRepository vendorSettingsRepository,
            ISettingsViewRepository settingsViewRepository,
            IDeviceRepository deviceRepository) : 
                base(dailyUseItemService, dailyUseStockLocationService)
        {
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _dailyUseItemDeviceAssignmentService = dailyUseItemDeviceAssignmentService;
            _itemActionListService = itemActionListService;
            _itemActionService = itemActionService;
            _vendorSettingsRepository = vendorSettingsRepository;
            _settingsViewRepository = settingsViewRepository;
            _deviceRepository = deviceRepository;
            _itemActionLists = new ConcurrentDictionary<string, ItemActionListView>();
            _itemActions = new ConcurrentDictionary<(string ActionListId, string ItemId), IReadOnlyCollection<ItemActionView>>();
            _vendorSettings = new ConcurrentDictionary<string, VendorSettings>();
            _devices = new ConcurrentDictionary<string, Device>();
        }

        public ItemActionListView GetItemActionList(string id) =>
            id == null
                ? null
                : _itemActionLists.GetOrAdd(id, _ => _itemActionListService.GetView(id));

        /// <summary>
        /// A null list id yields an empty array. Otherwise the service result is copied to a list,
        /// and a null result is cached as null.
        /// </summary>
        public IReadOnlyCollection<ItemActionView> GetItemActions(string itemActionListId, string itemId) =>
            itemActionListId == null
                ? Array.Empty<ItemActionView>()
                : _itemActions.GetOrAdd(
                    (itemActionListId, itemId), _ => _itemActionService.GetViews(itemActionListId, itemId)?.ToList());

        /// <summary>
        /// The settings view is loaded on first use and kept in _settingsView. Single throws if the
        /// repository holds zero or several settings rows.
        /// </summary>
        public SettingsView GetSettings() =>
            _settingsView ?? (_settingsView = _settingsViewRepository.Get().Single());

        public VendorSettings GetVendorSettings(string id) =>
            id == null 
                ? null 
                : _vendorSettings.GetOrAdd(id, _ => _vendorSettingsRepository.Get(id));

        public Device GetDevice(string id) =>
            id == null
                ? null
                : _devices.GetOrAdd(id, _ => _deviceRepository.Get(id));

        /// <summary>
        /// Not cached: each call asks the service again. The returned view is then given the cached
        /// item and stock location.
        /// </summary>
        public ItemLocationAssignmentView GetItemLocationAssignment(
            string deviceId,
            string itemId,
            string stockLocationId,
            LocationAssignmentRule? locationAssignmentRule)
        {
            var itemLocationAssignment = _dailyUseItemLocationAssignmentService.GetView(
                deviceId, itemId, stockLocationId, locationAssignmentRule);
            
            // A missing assignment raises an exception naming the item, location and rule, instead
            // of returning null to the caller.
            if (itemLocationAssignment == null)
            {
                throw new Exception(
                    $"ItemLocationAssignment not found for 'itemId:{itemId}'/locationId:'{stockLocationId}' " +
                    $"(rule:'{locationAssignmentRule}')");
            }

            itemLocationAssignment.Item = GetItem(itemId);
            itemLocationAssignment.Location = GetStockLocation(stockLocationId);
        
            return itemLocationAssignment;
        }

        /// <summary>
        /// The service result is used directly, then filled with the cached item and device.
        /// Consignment is then limited by the global settings.
        /// </summary>
        public ItemDeviceAssignmentView GetItemDeviceAssignment(string deviceId, string itemId)
        {
            var itemDeviceAssignment = _dailyUseItemDeviceAssignmentService.GetView(deviceId, itemId);
            itemDeviceAssignment.Item = GetItem(itemId);
            itemDeviceAssignment.Device = GetDevice(deviceId);
            // When settings disallow consignments, IsConsignment is forced to false whatever the
            // assignment says. For example, an assignment with IsConsignment = true under
            // AreConsignmentsAllowed = false is returned as false.
            itemDeviceAssignment.IsConsignment = GetSettings().AreConsignmentsAllowed
                ? itemDeviceAssignment.IsConsignment
                : false;
            return itemDeviceAssignment;
        }
	}
}
