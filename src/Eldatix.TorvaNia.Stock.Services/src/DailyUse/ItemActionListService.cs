/*
 * Builds read views of item action lists by merging two stores: the base item action list
 * repository and a daily-use repository whose entries can override base entries that share the
 * same Id. Query is the single source for all list views; the pick-view and per-item quantity
 * methods join its result with item action views, drop disposed items, group by list and derive
 * quantities in memory. GetOrAddServiceList finds an existing service list for a vendor and
 * device, or creates one through AddServiceList, which stores a new daily-use list and reads it
 * back through GetView.
 */
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class ItemActionListService : IItemActionListService
    {
        /// <summary>
        /// Dependencies injected through the constructor; the vendor, device and item repositories
        /// supply lookups, and the access control provider filters per-item results in
        /// GetItemActionListViewsByItemId.
        /// </summary>
        private readonly IItemRepository _itemRepository;
        private readonly IItemActionListRepository _itemActionListRepository;
        private readonly IDailyUseItemActionListRepository _dailyUseItemActionListRepository;
        private readonly IItemActionService _itemActionService;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly IAccessControlProvider _accessControlProvider;

        /// <summary>
        /// Stores the dependencies as given, with no null checks, so a missing dependency surfaces
        /// only when a method first uses it.
        /// </summary>
        public ItemActionListService(
            IItemRepository itemRepository,
            IItemActionListRepository itemActionListRepository,
            IDailyUseItemActionListRepository dailyUseItemActionListRepository,
            IDeviceRepository deviceRepository,
            IItemActionService itemActionService,
            IVendorSettingsRepository vendorSettingsRepository,
            IAccessControlProvider accessControlProvider)
        {
            _itemRepository = itemRepository;
            _itemActionListRepository = itemActionListRepository;
            _dailyUseItemActionListRepository = dailyUseItemActionListRepository;
            _itemActionService = itemActionService;
            _deviceRepository = deviceRepository;
            _vendorSettingsRepository = vendorSettingsRepository;
            _accessControlProvider = accessControlProvider;
        }

        /// <summary>
        /// Vendor and device are loaded before the existing-list check, so a null
        /// ServiceCalibration, or a vendor or device that cannot be resolved, fails here even when
        /// a matching list already exists.
        /// </summary>
        public ItemActionListView GetOrAddServiceList(string deviceId, Item item)
        {
            var serviceVendorId = item.ServiceCalibration.ServiceVendorId;
            var vendor = _vendorSettingsRepository.Get(serviceVendorId);
            var device = _deviceRepository.Get(deviceId);

            // SingleOrDefault throws if more than one active or inactive service list matches the
            // vendor and device; when none matches, a new list is created from the loaded vendor,
            // device and stock names.
            return GetViews().SingleOrDefault(x => x.VendorId == serviceVendorId && x.DeviceId == deviceId && x.Type == ItemActionType.ServiceList) ??
                AddServiceList(vendor.Id, vendor.Name, device.Id, device.Name, device.Stock.Id, device.Stock.Name);
        }

        /// <summary>
        /// Creates a daily-use service list with a fresh ItemActionListId and LinkedEntityVersion
        /// 0; it leaves Id unset so that Add assigns one.
        /// </summary>
        public ItemActionListView AddServiceList(string vendorId, string vendorName, string deviceId, string deviceName, string stockId, string stockName)
        {
            var serviceList = new DailyUseItemActionList
            {
                ItemActionListId = Guid.NewGuid().ToString(),
                LinkedEntityVersion = 0,
                Type = ItemActionType.ServiceList,
                IsActive = true,
                VendorId = vendorId,
                VendorName = vendorName,
                DeviceId = deviceId,
                DeviceName = deviceName,
                StockId = stockId,
                StockName = stockName
            };

            return Add(serviceList);
        }

        /// <summary>
        /// Persists a daily-use list and returns its merged view, so the returned object reflects
        /// whatever Query selects for that Id rather than the instance passed in.
        /// </summary>
        private ItemActionListView Add(DailyUseItemActionList list)
        {
            // An Id is generated only when missing; a caller-supplied Id is kept, which lets a
            // daily-use entry share an Id with a base list and override it in Query.
            if (string.IsNullOrEmpty(list.Id))
            {
                list.Id = Guid.NewGuid().ToString();
            }

            _dailyUseItemActionListRepository.Add(list);
            // The read-back relies on the repository exposing the added entry through Get right
            // away; otherwise GetView returns null.
            return GetView(list.Id);
        }

        #region Queries
        /// <summary>
        /// Only active lists of the two service types are passed on, and the device filter is
        /// applied inside GetServiceListPickViews.
        /// </summary>
        public IQueryable<ServiceListPickView> GetServiceCalibrationListViews(string deviceId)
        {
            var actionLists = GetViews()
                .Where(x => x.Type == ItemActionType.ServiceList || x.Type == ItemActionType.ServiceCalibrationList)
                .Where(x => x.IsActive == true);

            return GetServiceListPickViews(actionLists, deviceId);
        }

        public IQueryable<TransferListPickView> GetTransferListViews(string deviceId)
        {
            // Transfer lists are offered only to devices whose stock is Rotable; any other stock
            // type yields an empty result.
            var device = _deviceRepository.Get(deviceId);

            if (device.Stock.Type != Lookups.StockType.Rotable)
                return Enumerable.Empty<TransferListPickView>().AsQueryable();

            // Lists belonging to the requesting device are excluded, and null is then passed as
            // the device so the pick view keeps each list's own DeviceId.
            var actionLists = GetViews().Where(x => x.Type == ItemActionType.TransferList)
                .Where(x => x.DeviceId != deviceId)
                .Where(x => x.IsActive == true);

            return GetTransferListPickViews(actionLists, null);
        }

        /// <summary>
        /// Device filtering happens in two steps: first lists on the given device or with no device
        /// are kept, then a list with no device survives only for item actions on the given device.
        /// A null deviceId disables both steps.
        /// </summary>
        private IQueryable<ServiceListPickView> GetServiceListPickViews(IQueryable<ItemActionListView> actionLists, string deviceId)
        {
            // Ids of disposed items are collected once so their item actions are left out of every
            // total below.
            var obsoleteItemIds = new HashSet<string>(_itemRepository.Get().Where(x => x.Status == ItemStatus.Disposed).Select(x => x.Id));

            // Vendors are left-joined, so a list without a matching vendor is kept, but item
            // actions are inner-joined, so a list with no remaining item actions produces no pick
            // view.
            return (from itemActionList in actionLists.ToArray().Where(itemActionList => deviceId == null || itemActionList.DeviceId == null || itemActionList.DeviceId == deviceId)
                    join vendor in _vendorSettingsRepository.Get().ToArray() on itemActionList.VendorId equals vendor.Id into vendors
                    from vendor in vendors.DefaultIfEmpty()
                    join itemAction in _itemActionService.GetPickViews().ToArray() on itemActionList.Id equals itemAction.ItemActionListId into itemActions
                    from itemAction in itemActions
                    where deviceId == null || itemActionList.DeviceId == deviceId || (itemActionList.DeviceId == null && itemAction.DeviceId == deviceId)
                    where !obsoleteItemIds.Contains(itemAction.ItemId)
                    group new { itemAction, itemActionList, vendor } by new { Id = itemActionList.Id } into groups
                    let totalQuantity = groups.Select(x => x.itemAction.TotalQuantity).DefaultIfEmpty().Sum()
                    let pickedQuantity = groups.Select(x => x.itemAction.AvailableQuantity).DefaultIfEmpty().Sum()
                    let restockedQuantity = groups.Select(x => x.itemAction.RestockedQuantity).DefaultIfEmpty().Sum()
                    let scrappedQuantity = groups.Select(x => x.itemAction.NotReceivedQuantity).DefaultIfEmpty().Sum()
                    let first = groups.First()
                    let itemActionList = first.itemActionList
                    let vendor = first.vendor
                    select new ServiceListPickView
                    {
                        // Example: total 10, available 6, restocked 2, not received 1 gives
                        // QuantityForService 10 - 6 = 4 and QuantityAtService 6 - 2 - 1 = 3. When
                        // no vendor matched, VendorId becomes empty and VendorName falls back to
                        // the list's stored name.
                        Id = groups.Key.Id,
                        ItemActionListId = itemActionList.ItemActionListId,
                        ItemActionListReference = itemActionList.Reference,
                        Type = itemActionList.Type,
                        VendorId = vendor?.VendorId ?? string.Empty,
                        VendorName = vendor?.Name ?? itemActionList.VendorName,
                        QuantityForService = totalQuantity - pickedQuantity,
                        QuantityAtService = pickedQuantity - restockedQuantity - scrappedQuantity,
                        DeviceId = deviceId ?? itemActionList.DeviceId,
                        DeviceName = itemActionList.DeviceName,
                        StockName = itemActionList.StockName
                    })
                    .AsQueryable();
        }

        /// <summary>
        /// Follows the same join, filter and grouping as GetServiceListPickViews but without the
        /// vendor join, and counts not-received quantity against the amount still to transfer
        /// instead of the amount already picked.
        /// </summary>
        private IQueryable<TransferListPickView> GetTransferListPickViews(IQueryable<ItemActionListView> actionLists, string deviceId)
        {
            var obsoleteItemIds = new HashSet<string>(_itemRepository.Get().Where(x => x.Status == ItemStatus.Disposed).Select(x => x.Id));

            return (from itemActionList in actionLists.ToArray().Where(itemActionList => deviceId == null || itemActionList.DeviceId == null || itemActionList.DeviceId == deviceId)
                    join itemAction in _itemActionService.GetPickViews().ToArray() on itemActionList.Id equals itemAction.ItemActionListId into itemActions
                    from itemAction in itemActions
                    where deviceId == null || itemActionList.DeviceId == deviceId || (itemActionList.DeviceId == null && itemAction.DeviceId == deviceId)
                    where !obsoleteItemIds.Contains(itemAction.ItemId)
                    group new { itemAction, itemActionList } by new { Id = itemActionList.Id } into groups
                    let totalQuantity = groups.Select(x => x.itemAction.TotalQuantity).DefaultIfEmpty().Sum()
                    let pickedQuantity = groups.Select(x => x.itemAction.AvailableQuantity).DefaultIfEmpty().Sum()
                    let restockedQuantity = groups.Select(x => x.itemAction.RestockedQuantity).DefaultIfEmpty().Sum()
                    let scrappedQuantity = groups.Select(x => x.itemAction.NotReceivedQuantity).DefaultIfEmpty().Sum()
                    let itemActionList = groups.First().itemActionList
                    select new TransferListPickView
                    {
                        // Example: total 10, available 6, restocked 2, not received 1 gives
                        // QuantityForTransfer 10 - 6 - 1 = 3 and QuantityAtTransfer 6 - 2 = 4.
                        Id = groups.Key.Id,
                        ItemActionListId = itemActionList.ItemActionListId,
                        Type = itemActionList.Type,
                        QuantityForTransfer = totalQuantity - pickedQuantity - scrappedQuantity,
                        QuantityAtTransfer = pickedQuantity - restockedQuantity,
                        DeviceId = deviceId ?? itemActionList.DeviceId,
                        DeviceName = itemActionList.DeviceName,
                        StockName = itemActionList.StockName
                    })
                    .AsQueryable();
        }

        /// <summary>
        /// Quantity per list is available minus not received minus restocked, with missing values
        /// read as 0; transfer lists use their own formula inside the shared query.
        /// </summary>
        public IQueryable<ItemActionListQuantityView> GetItemActionListViewsByItemIdAndAvailableQuantity(string itemId, string deviceId)
        {
            return GetItemActionListViewsByItemId(itemId, deviceId, x => (x.AvailableQuantity ?? 0) - (x.NotReceivedQuantity ?? 0) - (x.RestockedQuantity ?? 0));
        }

        public IQueryable<ItemActionListQuantityView> GetActiveOrdersForItem(string itemId, string deviceId)
        {
            // Quantity per list is total minus not received minus restocked; only Order and
            // ServiceCalibrationList results are returned, so the transfer-list formula in the
            // shared query never applies here.
            return GetItemActionListViewsByItemId(itemId, deviceId, x => x.TotalQuantity - (x.NotReceivedQuantity ?? 0) - (x.RestockedQuantity ?? 0))
                .Where(x=> x.Type == ItemActionType.Order || x.Type == ItemActionType.ServiceCalibrationList);
        }

        /// <summary>
        /// Returns one row per active list that has item actions for the item, visible to the
        /// current principal, with a positive summed quantity. The device filter follows the same
        /// two-step rule as the pick views, and a null itemId or deviceId skips that filter.
        /// </summary>
        private IQueryable<ItemActionListQuantityView> GetItemActionListViewsByItemId(string itemId, string deviceId, Func<ItemActionView, int> quantityProvider)
        {
            return (from itemActionList in GetViews().ToArray()
                        .Where(itemActionList => itemActionList.IsActive)
                        .Where(itemActionList => deviceId == null || itemActionList.DeviceId == null || itemActionList.DeviceId == deviceId)
                    join itemAction in _itemActionService.GetViews(null, itemId).ToArray() on itemActionList.Id equals itemAction.ItemActionListId into itemActions
                    from itemAction in itemActions
                    where deviceId == null || itemActionList.DeviceId == deviceId || (itemActionList.DeviceId == null && itemAction.DeviceId == deviceId)
                    where itemId == null || itemAction.ItemId == itemId
                    where _accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Item", "GetShopFloorInterface", itemAction.ItemId)
                    group itemAction by new { Id = itemActionList.Id, ItemActionListId = itemActionList.ItemActionListId, Type = itemActionList.Type, VendorName = itemActionList.VendorName, Reference = itemActionList.Reference } into groups
                    select new ItemActionListQuantityView()
                    {
                        // Transfer lists always use available minus restocked, whatever
                        // quantityProvider is given; for example available 5, restocked 2 gives 3.
                        // Lists whose sum is 0 or negative are dropped by the filter that follows.
                        Id = groups.Key.Id,
                        ItemActionListId = groups.Key.ItemActionListId,
                        Reference = groups.Key.Reference,
                        Type = groups.Key.Type,
                        VendorName = groups.Key.VendorName,
                        Quantity = groups.Key.Type == ItemActionType.TransferList ? groups.Sum(x => (x.AvailableQuantity ?? 0) - (x.RestockedQuantity ?? 0)) : groups.Sum(quantityProvider)
                    })
                .Where(x => x.Quantity > 0)
                .AsQueryable();
        }

        #endregion Queries

        #region Same level queries
        /// <summary>
        /// Returns null when no list has that Id or when its current entry is marked deleted; Query
        /// yields at most one view per Id, so SingleOrDefault does not throw here.
        /// </summary>
        public ItemActionListView GetView(string itemActionListId)
        {
            return Query(itemActionListId).SingleOrDefault();
        }

        public IQueryable<ItemActionListView> GetViews()
        {
            return Query();
        }

        /// <summary>
        /// Both sources are projected to the same anonymous shape so they can be concatenated.
        /// OrderType marks the source (0 base, 1 daily-use), and OrderVersion is the base Version
        /// or the daily-use LinkedEntityVersion. The optional id filter is applied to each source
        /// before loading.
        /// </summary>
        public IQueryable<ItemActionListView> Query(string id = null)
        {
            var itemActionLists = _itemActionListRepository.Get()
                .Select(itemActionList => new
                {
                    itemActionList.Id,
                    itemActionList.ItemActionListId,
                    itemActionList.Type,
                    itemActionList.IsActive,
                    itemActionList.VendorId,
                    itemActionList.VendorName,
                    itemActionList.StockId,
                    itemActionList.StockName,
                    itemActionList.DeviceId,
                    itemActionList.DeviceName,
                    itemActionList.Reference,
                    itemActionList.Version,
                    itemActionList.IsDeleted,
                    OrderType = 0,
                    OrderVersion = itemActionList.Version
                });

            // Filtering before ToArray narrows what is read from the base repository when a single
            // list is requested.
            if (id != null)
            {
                itemActionLists = itemActionLists.Where(x => x.Id == id);
            }

            var dailyUseItemActionLists = _dailyUseItemActionListRepository.Get()
                .Select(itemActionList => new
                {
                    itemActionList.Id,
                    itemActionList.ItemActionListId,
                    itemActionList.Type,
                    itemActionList.IsActive,
                    itemActionList.VendorId,
                    itemActionList.VendorName,
                    itemActionList.StockId,
                    itemActionList.StockName,
                    itemActionList.DeviceId,
                    itemActionList.DeviceName,
                    itemActionList.Reference,
                    itemActionList.Version,
                    itemActionList.IsDeleted,
                    OrderType = 1,
                    OrderVersion = itemActionList.LinkedEntityVersion
                });

            if (id != null)
            {
                dailyUseItemActionLists = dailyUseItemActionLists.Where(x => x.Id == id);
            }

            // Both sources are loaded fully into memory and grouped by Id. The current entry is
            // the one with the highest OrderVersion, and a tie goes to the daily-use entry.
            // Example: base Version 3 and daily-use LinkedEntityVersion 3 with Version 1 selects
            // the daily-use entry; a base Version 4 against LinkedEntityVersion 3 selects the base
            // entry.
            return dailyUseItemActionLists.ToArray().Concat(itemActionLists.ToArray()).GroupBy(itemActionList => itemActionList.Id)
                .Select(group => new
                {
                    Current = group.OrderByDescending(itemActionList => itemActionList.OrderVersion).ThenByDescending(itemActionList => itemActionList.OrderType).FirstOrDefault(),
                    EditVersion = (group.FirstOrDefault(itemActionList => itemActionList.OrderType == 1) ?? group.FirstOrDefault()).Version
                })
                .Where(itemActionList => !itemActionList.Current.IsDeleted)
                .ToArray()
                .Select(x => new ItemActionListView
                {
                    Id = x.Current.Id,
                    ItemActionListId = x.Current.ItemActionListId,
                    Type = x.Current.Type,
                    IsActive = x.Current.IsActive,
                    VendorId = x.Current.VendorId,
                    VendorName = x.Current.VendorName,
                    StockId = x.Current.StockId,
                    StockName = x.Current.StockName,
                    DeviceId = x.Current.DeviceId,
                    DeviceName = x.Current.DeviceName,
                    Reference = x.Current.Reference,
                    Version = x.EditVersion
                })
                .AsQueryable();
        }
        #endregion Same level queries
    }
}
