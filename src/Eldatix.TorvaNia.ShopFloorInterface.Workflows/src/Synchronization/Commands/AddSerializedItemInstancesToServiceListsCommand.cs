/*
 * Puts serialized item instances in balance on one shop-floor device onto per-vendor service
 * lists, creating lists and list entries when they are missing. OnExecute first loads the device,
 * its stock locations, the items, their vendor settings, the existing service lists and their
 * serialized actions into in-memory maps. It then walks the instances, reading and extending those
 * maps so each list or entry is created at most once per run. Only instances whose service vendor
 * has settings marked internal are handled. Entries with a total quantity below one are raised to
 * one and logged, so a repeated run adds nothing new, and a summary is logged at the end.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.Services.DailyUse;
using Eldatix.TorvaNia.Workflows.Commands;

#endregion

namespace Eldatix.TorvaNia.ShopFloorInterface.Workflows.Synchronization.Commands
{
    /// <summary>
    /// Runs as a workflow command; the constructor only stores dependencies, and all reading and
    /// writing happens in OnExecute.
    /// </summary>
    internal class AddSerializedItemInstancesToServiceListsCommand : RetrySuccessorHandlerCommand
    {
        private readonly int _customerId;
        /// <summary>
        /// Device whose instances, stock locations and service lists are processed; it is also the
        /// DeviceId half of every service-list key built in OnExecute.
        /// </summary>
        private readonly string _deviceId;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
        private readonly IDailyUseStockLocationService _dailyUseStockLocationService;
        private readonly IItemActionListService _itemActionListService;
        private readonly IItemActionService _itemActionService;
        private readonly IItemRepository _itemRepository;
        private readonly DailyUseEventSource _dailyUseLog;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;

        /// <summary>
        /// No repository or service is called here, so building the command has no side effects
        /// beyond creating the event source.
        /// </summary>
        public AddSerializedItemInstancesToServiceListsCommand(int customerId, string deviceId,
                                                               IDeviceRepository deviceRepository,
                                                               IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService,
                                                               IDailyUseStockLocationService dailyUseStockLocationService,
                                                               IItemActionListService itemActionListService,
                                                               IItemActionService itemActionService,
                                                               IItemRepository itemRepository,
                                                               IVendorSettingsRepository vendorSettingsRepository)
        {
            _customerId = customerId;
            _deviceId = deviceId;
            _deviceRepository = deviceRepository;
            _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            _dailyUseStockLocationService = dailyUseStockLocationService;
            _itemActionListService = itemActionListService;
            _itemActionService = itemActionService;
            _itemRepository = itemRepository;
            _vendorSettingsRepository = vendorSettingsRepository;
            
            
            // The event source is created here rather than injected; it receives the per-instance
            // entries and the final summary.
            _dailyUseLog = new DailyUseEventSource();
        }

        protected override void OnExecute()
        {
            // Only instances with a stock location and Balance status qualify; instances.Length
            // counts them before the device-location filter in the loop, and that total is
            // reported in the summary.
            var instances = _dailyUseSerializedItemInstanceService.GetEntitiesViews(_deviceId)
                .Where(x => x.StockLocationId != null)
                .Where(x => x.InstanceStatus == SerializedInstanceStatus.Balance)
                .ToArray();

            int addedCount = 0;
            // Counts instances skipped for a missing or non-internal vendor setting, not those
            // outside the device's stock locations.
            int skippedNonInternalVendorsCount = 0;
            
            // With no qualifying instances every lookup is skipped and only a summary with zero
            // counts is logged; otherwise the device query uses Single, so it throws if the device
            // id matches no device or more than one.
            if (instances.Any())
            {
                // Get ShopFloor
                var deviceView = _deviceRepository.Get().Where(x => x.Id == _deviceId)
                    .Select(x => new
                    {
                        x.Id,
                        x.Name,
                        x.StockId,
                        StockName = x.Stock.Name
                    })
                    .Single();

                // Get DeviceStockLocations
                var stockLocationIds = new HashSet<string>(
                    _dailyUseStockLocationService.GetEntitiesViews(_deviceId)
                    .Select(x => x.Id));

                // Distinct item ids keep the item query's Contains filter short when several
                // instances share an item.
                var itemIds = instances.Select(x => x.ItemId).Distinct().ToArray();

                // Get Items
                var items = _itemRepository.Get()
                                           .Where(x => itemIds.Contains(x.Id))
                                           .Select(x => new
                                                        {
                                                            x.Id,
                                                            x.ExternalId,
                                                            ServiceVendorId = x.HasServiceCalibration ? (string)x.ServiceCalibration.ServiceVendorId : null,
                                                            x.Units
                                                        })
                                           .ToDictionary(x => x.Id);

                // Items without service calibration contribute a null vendor id here. Existing
                // lists are keyed by (DeviceId, VendorId), keeping the first list of each group.
                // Existing actions are keyed per list by (ItemId, SerialNumber), and a duplicate
                // pair within one list would make ToDictionary throw.
                var serviceVendorIds = items.Values.Select(x => x.ServiceVendorId).Distinct().ToArray();

                // Get corresponding VendorSettings
                var vendorSettings = _vendorSettingsRepository.Get()
                                                              .Where(x => serviceVendorIds.Contains(x.Id))
                                                              .Select(x => new
                                                                           {
                                                                               x.Id,
                                                                               x.Name,
                                                                               x.IsInternal
                                                                           })
                                                              .ToDictionary(x => x.Id);

                // Get ItemActionLists
                var deviceAndVendorIdToActionListMap = _itemActionListService.GetViews()
                                                                             .Where(x => x.Type == ItemActionType.ServiceList)
                                                                             .GroupBy(x => new
                                                                                            {
                                                                                                x.DeviceId,
                                                                                                x.VendorId
                                                                                            })
                                                                             .ToDictionary(x => (x.Key.DeviceId, x.Key.VendorId), x => x.First());

                // Get corresponding ItemActions
                // Map<ItemActionListId, Map<(ItemId, SerialNumber), ItemActionView>>
                var actionListToItemInstanceMap = _itemActionService.GetSerializedViews()
                                                                    .GroupBy(x => x.ItemActionListId)
                                                                    .ToDictionary(x => x.Key, x => x.ToDictionary(a => (a.ItemId, a.SerialNumber)));

                // Instances whose stock location is not one of the device's current stock
                // locations are passed over without being counted as added or skipped.
                foreach (var deviceInstance in instances.Where(x => stockLocationIds.Contains(x.StockLocationId)))
                {
                    // Cancellation is checked once per instance, so a cancel takes effect between
                    // instances, after earlier ones have already been written.
                    Token.ThrowIfCancellationRequested();

                    // Indexing throws if an instance's item was not returned by the item query.
                    var item = items[deviceInstance.ItemId];
                    // Null when the item has no service vendor or that vendor has no settings row.
                    var vendorSetting = item.ServiceVendorId != null && vendorSettings.ContainsKey(item.ServiceVendorId) ?
                                             vendorSettings[item.ServiceVendorId] : null;

                    if (vendorSetting == null)
                    {
                        StockEventSource.DailyUseInstanceLog.ServiceVendorDoesNotExistUnableToCheckIsInternalFlag(_customerId, _deviceId, item?.ToString());
                    }

                    // Comparisons group left to right, so this reads (IsInternal == true) == false
                    // and holds for a null setting or a non-internal vendor. For example, a null
                    // setting gives null == true, which is false, and false == false is true, so
                    // the instance is skipped.
                    if (vendorSetting?.IsInternal == true == false)
                    {
                        skippedNonInternalVendorsCount++;
                        continue;
                    }

                    // Add new ItemActionList if it doesn't exist
                    if (!deviceAndVendorIdToActionListMap.ContainsKey((_deviceId, vendorSetting.Id)))
                    {
                        // The new list is stored in the map, so later instances with the same
                        // vendor reuse it instead of creating another list.
                        deviceAndVendorIdToActionListMap.Add(
                                (_deviceId, vendorSetting.Id),
                                _itemActionListService.AddServiceList(
                                        vendorSetting.Id, vendorSetting.Name,
                                        deviceView.Id, deviceView.Name, deviceView.StockId, deviceView.StockName));
                    }

                    // After the block above, this lookup cannot miss, and vendorSetting is
                    // non-null here because null settings were skipped.
                    var itemActionList = deviceAndVendorIdToActionListMap[(_deviceId, vendorSetting.Id)];

                    if (!actionListToItemInstanceMap.ContainsKey(itemActionList.Id))
                    {
                        // A list created in this run has no actions yet, so it starts with an
                        // empty entry map.
                        actionListToItemInstanceMap.Add(itemActionList.Id, new System.Collections.Generic.Dictionary<(string ItemId, string SerialNumber), ItemActionView>());
                    }

                    // Keeps one entry per (ItemId, SerialNumber) per list; a created action uses
                    // the item's units and is cached, so a repeated pair in this run reuses it.
                    if (!actionListToItemInstanceMap[itemActionList.Id].ContainsKey((deviceInstance.ItemId, deviceInstance.SerialNumber)))
                    {
                        actionListToItemInstanceMap[itemActionList.Id].Add(
                                (deviceInstance.ItemId, deviceInstance.SerialNumber),
                                _itemActionService.AddActionListItem(itemActionList.Id, deviceInstance.ItemId, deviceInstance.SerialNumber, item.Units));
                    }

                    var itemAction = actionListToItemInstanceMap[itemActionList.Id][(deviceInstance.ItemId, deviceInstance.SerialNumber)];

                    // Only entries below one are changed; for example, an entry at 0 becomes 1.
                    // Entries at 1 or more stay as they are and are not counted as added.
                    if (itemAction.TotalQuantity < 1)
                    {
                        itemAction.TotalQuantity = 1;

                        // Persists the new quantity through the service before the addition is
                        // logged and counted.
                        _itemActionService.UpdateQuantities(itemAction);

                        _dailyUseLog.SerializedItemInstanceAddedToServiceList(_customerId, _deviceId, deviceInstance, item?.ToString(), itemActionList);
                        addedCount++;
                    }
                }
            }
            // Runs whether or not any instance qualified, reporting the qualifying total together
            // with the added and skipped counts gathered in the loop.
            _dailyUseLog.Log.SerializedItemInstancesSummary(_customerId, _deviceId, instances.Length, addedCount, skippedNonInternalVendorsCount);
        }
    }
}
