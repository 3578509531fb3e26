/*
 * Assigns a shared ManipulationGroupId to stock location views and client inventory items, so that
 * locations handled together carry the same number, and sorts those collections for display.
 * Locations are grouped by dispense device, locked location, controlled module or stacked TX750
 * slot. Each grouping pass builds a string key per location and groups by it. It maps each key to
 * an id through a dictionary and a counter kept on the instance, so a key from an earlier call
 * gets its old id again. Passes run in a fixed order (dispense, location locking, module, TX750),
 * and a later pass overwrites an id an earlier one set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    /// <summary>
    /// State lives across calls, so calls whose group ids must agree need the same instance; a new
    /// instance restarts numbering at 1.
    /// </summary>
    public class ItemLocationIteratorService : IItemLocationIteratorService
    {
        /// <summary>
        /// Next id to hand out. It is post-incremented whenever a new key is added, so ids start at
        /// 1 and no two keys in one instance share a number unless the TX750 pairing copies it.
        /// </summary>
        int _groupId;
        /// <summary>
        /// Maps each grouping key to its id. Entries are only added, never removed or replaced, so
        /// a key keeps its first id for the life of the instance.
        /// </summary>
        Dictionary<string, int> _deviceToGroup;
        /// <summary>
        /// Neither coil nor open storage; the cabinet comparers rank these devices ahead of the
        /// rest.
        /// </summary>
        static bool IsNonCoilControlledDevice(ItemLocationView locationView)
        {
            return !locationView.IsCoilStorageDevice && !locationView.IsOpenStorageDevice;
        }

        static bool IsNonCoilControlledDevice(ClientInventoryItem inventoryItem)
        {
            return !inventoryItem.IsCoilStorageDevice && !inventoryItem.IsOpenStorageDevice;
        }
        static bool IsDispenseDevice(ClientInventoryItem inventoryItem)
        {
            return IsDispenseDevice(inventoryItem.Capabilities, inventoryItem.StorageDeviceManufacturer);
        }

        static bool IsDispenseDevice(ItemLocationView locationView)
        {
            return IsDispenseDevice(locationView.Capabilities, locationView.StorageDeviceManufacturer);
        }

        /// <summary>
        /// Needs the Dispense bit in the capability flags and a manufacturer other than the three
        /// excluded names; a Dispense-capable device from any other manufacturer qualifies.
        /// </summary>
        static bool IsDispenseDevice(long capabilities, string deviceManufacturer)
        {
            return ((StorageDeviceCapability)capabilities).HasFlag(StorageDeviceCapability.Dispense)
                && deviceManufacturer != "Edge"
                && deviceManufacturer != "MegaStore"
                && deviceManufacturer != "Solo";
        }
        static bool IsLocationLocking(ClientInventoryItem inventoryItem)
        {
            return IsLocationLocking(inventoryItem.Capabilities);
        }
        static bool IsLocationLocking(ItemLocationView locationView)
        {
            return IsLocationLocking(locationView.Capabilities);
        }

        static bool IsLocationLocking(long capabilities)
        {
            return ((StorageDeviceCapability)capabilities).HasFlag(StorageDeviceCapability.LocationLocking);
        }

        static bool IsTx750(ClientInventoryItem inventoryItem)
        {
            return IsTx750(inventoryItem.StorageDeviceManufacturer);
        }

        static bool IsTx750(ItemLocationView locationView)
        {
            return IsTx750(locationView.StorageDeviceManufacturer);
        }

        static bool IsTx750(string deviceManufacturer)
        {
            return deviceManufacturer == "AutoCribTX750";
        }

        /// <summary>
        /// Listed manufacturers are grouped per module in the adjustment and inventory paths even
        /// with a single location, and are kept out of the generic module pass.
        /// </summary>
        static bool IsDeviceWithGroupManipulationInventory(string manufacturer)
        {
            return manufacturer == "KardexMegamatRS"
                || manufacturer == "KardexShuttleXP"
                || manufacturer == "GalritoCompact"
                || manufacturer == "ModulaLift"
                || manufacturer == "HanelLift"
                || manufacturer == "MphAvc100";
        }

        /// <summary>
        /// True only for a controlled module of an unlisted manufacturer. A listed manufacturer's
        /// locking location therefore falls to the generic cabinet pass instead of the module pass.
        /// </summary>
        bool IsControlledStorageModuleDevice(ItemLocationView locationView)
        {
            return locationView.IsControlledStorageModule
                && !IsDeviceWithGroupManipulationInventory(locationView.StorageDeviceManufacturer);
        }

        static string GetDispenseKey(string storageDeviceId)
        {
            return "DISPENSE_" + storageDeviceId;
        }

        static string GetControlledModuleKey(string storageDeviceId, string storageModuleId)
        {
            return storageDeviceId + ":" + storageModuleId;
        }

        static string GetLocationLockingKey(string storageDeviceId, string storageModuleId, string stockLocationId)
        {
            return storageDeviceId + ":" + storageModuleId + ":" + stockLocationId;
        }

        /// <summary>
        /// The trailing colon lets GetTx750NeighborKey append Z and height directly: device D1,
        /// module M1 and item I1 give 'D1:M1:I1:', then 'D1:M1:I1:10:200'.
        /// </summary>
        static string GetTx750Key(string storageDeviceId, string storageModuleId, string itemId)
        {
            return storageDeviceId + ":" + storageModuleId + ":" + itemId + ":";
        }

        /// <summary>
        /// Same text format as the key built inside CreateTX750Groups; the two must match or the
        /// final assignment loops miss every key.
        /// </summary>
        static string GetTx750NeighborKey(string key, int positionZ, int height)
        {
            return $@"{key}{positionZ}:{height}";
        }

        /// <summary>
        /// A null sort type counts as location sort, so overloads that pass null always take the
        /// location path.
        /// </summary>
        bool IsLocationSort(ManipulationSortType? sortType)
        {
            if (sortType != null)
                return sortType == ManipulationSortType.LocationSort;

            return true;
        }

        public ItemLocationIteratorService()
        {
            _deviceToGroup = new Dictionary<string, int>();
            _groupId = 1;
        }

        public void CalculateGroupIDs(IEnumerable<ItemLocationForPickView> locations)
        {
            CalculateGroupIDsInternal(locations, null);
        }

        public void CalculateGroupIDs(IEnumerable<ItemLocationForWithdrawListView> locations)
        {
            CalculateGroupIDsInternal(locations, null);
        }

        public void CalculateGroupIDs(IEnumerable<ItemLocationForItemActionView> locations, ManipulationSortType? sortType)
        {
            CalculateGroupIDsInternal(locations, sortType);
        }

        public void CalculateGroupIDs(IEnumerable<ItemLocationForReturnView> locations)
        {
            CalculateGroupIDsInternal(locations, null);
        }

        public void CalculateGroupIDs(IEnumerable<ItemLocationForRestockView> locations, ManipulationSortType? sortType)
        {
            CalculateGroupIDsInternal(locations, sortType);
        }

        public void CalculateGroupIDs(IEnumerable<ItemLocationForAdjustmentView> locations)
        {
            CalculateAdjustmentGroupIDsInternal(locations);
        }
        /// <summary>
        /// The dictionary is shared across inventories, so a device or module key found in several
        /// inventories gets the same id in each.
        /// </summary>
        public void CalculateGroupIDs(IEnumerable<ClientInventory> inventories)
        {
            foreach (var clientInventory in inventories)
            {
                CalculateGroupIDs(clientInventory.InventoryItems);
            }
        }

        /// <summary>
        /// Same pass order as the generic path, but keyed on module name and LocationId. The
        /// cabinet pass here skips every controlled module, and the module pass also takes listed
        /// manufacturers.
        /// </summary>
        private void CalculateAdjustmentGroupIDsInternal(IEnumerable<ItemLocationForAdjustmentView> locations)
        {
            // Nothing to do for an empty list. A single location is skipped unless its
            // manufacturer is listed, in which case the module pass still gives it an id.
            if (locations.Count() == 0 || (locations.Count() == 1 && !IsDeviceWithGroupManipulationInventory(locations.First().StorageDeviceManufacturer)))
                return;

            // Only a device with at least two dispense locations gets an id; the key holds just
            // the device id, so all modules of one device share a group.
            foreach (var devGroup in locations.Where(IsDispenseDevice).GroupBy(x => GetDispenseKey(x.StorageDeviceId)).Where(g => g.Count() > 1))
            {
                foreach (var location in devGroup)
                {
                    if (!_deviceToGroup.ContainsKey(devGroup.Key))
                        _deviceToGroup.Add(devGroup.Key, _groupId++);

                    location.ManipulationGroupId = _deviceToGroup[devGroup.Key];
                }
            }

            foreach (var cabinet in locations.Where(x => IsLocationLocking(x) && !x.IsControlledStorageModule).GroupBy(x => GetLocationLockingKey(x.StorageDeviceId, x.StorageModuleName, x.LocationId)).Where(g => g.Count() > 1))
            {
                foreach (var itemLocationForAdjustmentView in cabinet)
                {
                    if (!_deviceToGroup.ContainsKey(cabinet.Key))
                        _deviceToGroup.Add(cabinet.Key, _groupId++);

                    itemLocationForAdjustmentView.ManipulationGroupId = _deviceToGroup[cabinet.Key];
                }
            }

            // The filter reads as (Any && listed) || Count > 1, since && binds tighter: a listed
            // manufacturer's module gets an id from one location, while other modules need two.
            // Only the first member's manufacturer is checked.
            foreach (var module in locations.Where(x => x.IsControlledStorageModule || IsDeviceWithGroupManipulationInventory(x.StorageDeviceManufacturer)).GroupBy(x => GetControlledModuleKey(x.StorageDeviceId, x.StorageModuleName)).Where(g => g.Any() && IsDeviceWithGroupManipulationInventory(g.First().StorageDeviceManufacturer) || g.Count() > 1))
            {
                foreach (var itemLocationForAdjustmentView in module)
                {
                    if (!_deviceToGroup.ContainsKey(module.Key))
                        _deviceToGroup.Add(module.Key, _groupId++);

                    itemLocationForAdjustmentView.ManipulationGroupId = _deviceToGroup[module.Key];
                }
            }

            // TX750 locations are split per device, module and item, then stacked slots are
            // paired. LocationPosition.Z and LocationDimension.Y must have values, because .Value
            // throws InvalidOperationException on null.
            foreach (var tx in locations.Where(IsTx750).GroupBy(x =>
                            GetTx750Key(x.StorageDeviceId, x.StorageModuleName, x.ItemId))
                .Where(g => g.Count() > 1))
            {
                // Deferred query of (Z, height) pairs sorted by Z. It is re-run on every neighbor
                // search, so the search always meets the lowest-Z neighbor first.
                var locationSelection = tx.Select(x => new Tuple<int, int>(x.LocationPosition.Z.Value, x.LocationDimension.Y.Value)).OrderBy(x => x.Item1);
                // Visiting order decides which neighbor's id a slot inherits, because keys are
                // never reassigned. Slots at Z 10, 14 and 18, each four positions tall: 10 gives
                // 14 id 1 and takes it, 14 finds 10 and keeps 1, 18 finds 14 and takes 1.
                foreach (var txLocation in tx.OrderBy(x => x.LocationName))
                {
                    CreateTX750Groups(tx.Key, txLocation.LocationPosition.Z.Value, txLocation.LocationDimension.Y.Value, locationSelection);
                }

                // A location with no neighbor has no key and keeps whatever ManipulationGroupId it
                // already had.
                foreach (var location in tx)
                {
                    var key = GetTx750NeighborKey(tx.Key, location.LocationPosition.Z.Value, location.LocationDimension.Y.Value);
                    if (_deviceToGroup.ContainsKey(key))
                        location.ManipulationGroupId = _deviceToGroup[key];
                }
            }
        }
        /// <summary>
        /// Counterpart of the adjustment pass for inventory items, keyed on module id and
        /// StockLocationId, with TX750 slots visited in StockLocation order.
        /// </summary>
        public void CalculateGroupIDs(IEnumerable<ClientInventoryItem> locations)
        {
            if (locations.Count() == 0 || (locations.Count() == 1 && !IsDeviceWithGroupManipulationInventory(locations.First().StorageDeviceManufacturer)))
                return;

            foreach (var devGroup in locations.Where(IsDispenseDevice).GroupBy(x => GetDispenseKey(x.StorageDeviceId)).Where(g => g.Count() > 1))
            {
                foreach (var location in devGroup)
                {
                    if (!_deviceToGroup.ContainsKey(devGroup.Key))
                        _deviceToGroup.Add(devGroup.Key, _groupId++);

                    location.ManipulationGroupId = _deviceToGroup[devGroup.Key];
                }
            }

            // Locking locations inside controlled modules are left to the module pass.
            foreach (var cabinet in locations.Where(x => IsLocationLocking(x) && !x.IsControlledStorageModule).GroupBy(x => GetLocationLockingKey(x.StorageDeviceId, x.StorageModuleId, x.StockLocationId)).Where(g => g.Count() > 1))
            {
                foreach (var clientInventoryItem in cabinet)
                {
                    if (!_deviceToGroup.ContainsKey(cabinet.Key))
                        _deviceToGroup.Add(cabinet.Key, _groupId++);

                    clientInventoryItem.ManipulationGroupId = _deviceToGroup[cabinet.Key];
                }
            }

            // Same precedence as the adjustment filter: a listed manufacturer's module groups from
            // one item, other modules need two.
            foreach (var module in locations.Where(x => x.IsControlledStorageModule || IsDeviceWithGroupManipulationInventory(x.StorageDeviceManufacturer)).GroupBy(x => GetControlledModuleKey(x.StorageDeviceId, x.StorageModuleId)).Where(g => g.Any() && IsDeviceWithGroupManipulationInventory(g.First().StorageDeviceManufacturer) || g.Count() > 1))
            {
                foreach (var clientInventoryItem in module)
                {
                    if (!_deviceToGroup.ContainsKey(module.Key))
                        _deviceToGroup.Add(module.Key, _groupId++);

                    clientInventoryItem.ManipulationGroupId = _deviceToGroup[module.Key];
                }
            }

            foreach (var tx in locations.Where(IsTx750).GroupBy(x =>
                            GetTx750Key(x.StorageDeviceId, x.StorageModuleId, x.ItemId))
                .Where(g => g.Count() > 1))
            {
                var locationSelection = tx.Select(x => new Tuple<int, int>(x.LocationPosition.Z.Value, x.LocationDimension.Y.Value)).OrderBy(x => x.Item1);
                foreach (var txLocation in tx.OrderBy(x => x.StockLocation))
                {
                    CreateTX750Groups(tx.Key, txLocation.LocationPosition.Z.Value, txLocation.LocationDimension.Y.Value, locationSelection);
                }

                foreach (var location in tx)
                {
                    var key = GetTx750NeighborKey(tx.Key, location.LocationPosition.Z.Value, location.LocationDimension.Y.Value);
                    if (_deviceToGroup.ContainsKey(key))
                        location.ManipulationGroupId = _deviceToGroup[key];
                }
            }
        }

        /// <summary>
        /// ItemDueDate is not LocationSort, so OrderViews puts ItemExternalId first. The locations
        /// are then split by ItemId, and each item's locations get their own manipulation grouping.
        /// GroupId values come from one ItemGroupCalculator shared across all items.
        /// </summary>
        private void CalculateItemSortGroupIDsInternal<T>(IEnumerable<T> locations) where T : ItemLocationView
        {
            var locationGroups = OrderViews(locations, ManipulationSortType.ItemDueDate).GroupBy(x => x.ItemId);
            var itemGroupCalculator = new ItemGroupCalculator();

            foreach (var itemLocations in locationGroups)
            {
                // Passing LocationSort keeps the recursion from coming back here. An item with a
                // single location returns at once and gets no ManipulationGroupId.
                CalculateGroupIDsInternal(itemLocations, ManipulationSortType.LocationSort);
                foreach (var itemLocation in itemLocations)
                {
                    itemLocation.GroupId = itemGroupCalculator.GetNext(itemLocation);
                }
            }
        }

        /// <summary>
        /// Serves the pick, withdraw, item action, return and restock overloads.
        /// </summary>
        private void CalculateGroupIDsInternal<T>(IEnumerable<T> locations, ManipulationSortType? sortType) where T : ItemLocationView
        {
            // Fewer than two locations are never grouped here, even for a listed manufacturer,
            // unlike the adjustment and inventory paths.
            if (locations.Count() <= 1)
                return;

            // Any explicit non-location sort type goes through the per-item path instead.
            if (!IsLocationSort(sortType))
            {
                CalculateItemSortGroupIDsInternal(locations);
                return;
            }

            foreach (var devGroup in locations.Where(IsDispenseDevice).GroupBy(x => GetDispenseKey(x.StorageDeviceId)).Where(g => g.Count() > 1))
            {
                foreach (var location in devGroup)
                {
                    if (!_deviceToGroup.ContainsKey(devGroup.Key))
                        _deviceToGroup.Add(devGroup.Key, _groupId++);

                    location.ManipulationGroupId = _deviceToGroup[devGroup.Key];
                }
            }

            // Controlled modules of unlisted manufacturers go to the module pass; locking
            // locations of listed manufacturers are grouped here instead.
            foreach (var cabinet in locations.Where(x => IsLocationLocking(x) && !IsControlledStorageModuleDevice(x)).GroupBy(x => GetLocationLockingKey(x.StorageDeviceId, x.StorageModuleName, x.LocationId)).Where(g => g.Count() > 1))
            {
                foreach (var itemLocation in cabinet)
                {
                    if (!_deviceToGroup.ContainsKey(cabinet.Key))
                        _deviceToGroup.Add(cabinet.Key, _groupId++);

                    itemLocation.ManipulationGroupId = _deviceToGroup[cabinet.Key];
                }
            }

            // Needs two locations in the same module; listed manufacturers never reach this pass.
            foreach (var module in locations.Where(IsControlledStorageModuleDevice).GroupBy(x => GetControlledModuleKey(x.StorageDeviceId, x.StorageModuleName)).Where(g => g.Count() > 1))
            {
                foreach (var itemLocation in module)
                {
                    if (!_deviceToGroup.ContainsKey(module.Key))
                        _deviceToGroup.Add(module.Key, _groupId++);

                    itemLocation.ManipulationGroupId = _deviceToGroup[module.Key];
                }
            }

            // Same TX750 pairing as the adjustment path, with slots visited in LocationName order.
            foreach (var tx in locations.Where(IsTx750).GroupBy(x =>
                        GetTx750Key(x.StorageDeviceId, x.StorageModuleName, x.ItemId))
                    .Where(g => g.Count() > 1))
            {
                var locationSelection = tx.Select(x => new Tuple<int, int>(x.LocationPosition.Z.Value, x.LocationDimension.Y.Value)).OrderBy(x => x.Item1);
                foreach (var txLocation in tx.OrderBy(x => x.LocationName))
                {
                    CreateTX750Groups(tx.Key, txLocation.LocationPosition.Z.Value, txLocation.LocationDimension.Y.Value, locationSelection);
                }

                foreach (var location in tx)
                {
                    var key = GetTx750NeighborKey(tx.Key, location.LocationPosition.Z.Value, location.LocationDimension.Y.Value);
                    if (_deviceToGroup.ContainsKey(key))
                        location.ManipulationGroupId = _deviceToGroup[key];
                }
            }
        }

        /// <summary>
        /// Gives the slot at positionZ and height the id of one adjacent slot, creating the
        /// neighbor's id first if needed. Neither key is overwritten once present, so a slot keeps
        /// the id from its first pairing.
        /// </summary>
        void CreateTX750Groups(string txKey, int positionZ, int height, IEnumerable<Tuple<int, int>> moduleSelection)
        {
            var key = $@"{txKey}{positionZ}:{height}";
            // Without a neighbor, no key is created for this slot.
            var neighbor = GetNeighborTX750Location(positionZ, height, moduleSelection);
            if (neighbor != null)
            {
                var neighborKey = GetTx750NeighborKey(txKey, neighbor.Item1, neighbor.Item2);
                if (!_deviceToGroup.ContainsKey(neighborKey))
                    _deviceToGroup.Add(neighborKey, _groupId++);

                if (!_deviceToGroup.ContainsKey(key))
                    _deviceToGroup.Add(key, _deviceToGroup[neighborKey]);
            }
        }

        /// <summary>
        /// Returns the first pair sitting directly below or directly above the given slot, using
        /// heights passed through ConvertMMToPositions. A pair with the same Z never matches, so a
        /// slot does not pair with itself, and null means an isolated slot.
        /// </summary>
        Tuple<int, int> GetNeighborTX750Location(int locationZ, int locationHeight, IEnumerable<Tuple<int, int>> moduleSelection)
        {
            foreach (var tx750 in moduleSelection)
            {
                var locZ = tx750.Item1;
                var locHeight = tx750.Item2;
                // Below: the candidate's Z plus its own height in positions must equal locationZ.
                // If the converted height is 4 for a slot at Z 10, a slot at Z 14 finds it here.
                if (locZ < locationZ && (locZ + RotatorStorageLocationService.ConvertMMToPositions(locHeight)) == locationZ)
                    return tx750;

                // Above: this slot's own height decides, so the slot at Z 10 finds the one at Z 14
                // through this branch.
                if (locZ > locationZ && (locationZ + RotatorStorageLocationService.ConvertMMToPositions(locationHeight)) == locZ)
                    return tx750;
            }

            return null;
        }

        public IQueryable<ItemLocationForPickView> OrderLocations(IEnumerable<ItemLocationForPickView> locationsForPick)
        {
            return OrderViews(locationsForPick);
        }

        public IQueryable<ItemLocationForReturnView> OrderLocations(IEnumerable<ItemLocationForReturnView> locationsForReturn)
        {
            return OrderViews(locationsForReturn);
        }

        public IQueryable<ItemLocationForItemActionView> OrderLocations(IEnumerable<ItemLocationForItemActionView> locationsForAction, ManipulationSortType? sortType)
        {
            return OrderViews(locationsForAction, sortType);
        }

        public IQueryable<ItemLocationForRestockView> OrderLocations(IEnumerable<ItemLocationForRestockView> locationsForRestock, ManipulationSortType? sortType)
        {
            return OrderViews(locationsForRestock, sortType);
        }

        public IQueryable<ItemLocationForWithdrawListView> OrderLocations(IEnumerable<ItemLocationForWithdrawListView> locationsForWithdraw)
        {
            return OrderViews(locationsForWithdraw);
        }

        public IQueryable<ItemLocationForAdjustmentView> OrderLocations(IEnumerable<ItemLocationForAdjustmentView> locationsForPick)
        {
            return OrderViews(locationsForPick);
        }

        /// <summary>
        /// Location sort puts cabinet type first, while item sort puts ItemExternalId first. Both
        /// wrap the in-memory ordering with AsQueryable, so further query operators run in memory.
        /// </summary>
        IQueryable<T> OrderViews<T>(IEnumerable<T> locations, ManipulationSortType? sortType = null) where T : ItemLocationView
        {
            if (IsLocationSort(sortType))
            {
                // The cast lets one comparer serve every view type.
                return locations.OrderBy(x => (ItemLocationView) x, new CabinetTypeComparer()).ThenBy(x => x.StorageDeviceId)
                    .ThenBy(x => x.StorageModuleOrder).ThenBy(x => x.LocationName).ThenBy(x => x.ItemExternalId).AsQueryable();
            }
            else
            {
                return locations.OrderBy(x => x.ItemExternalId).ThenBy(x => (ItemLocationView) x, new CabinetTypeComparer()).ThenBy(x => x.StorageDeviceId)
                    .ThenBy(x => x.StorageModuleOrder).ThenBy(x => x.LocationName).AsQueryable();
            }
        }

        /// <summary>
        /// Same order as location sort, using the inventory comparer and StockLocation in place of
        /// LocationName.
        /// </summary>
        public IQueryable<ClientInventoryItem> OrderInventories(IEnumerable<ClientInventoryItem> inventoryItems)
        {
            return inventoryItems.OrderBy(x => x, new CabinetTypeForInventoryComparer()).ThenBy(x => x.StorageDeviceId)
                .ThenBy(x => x.StorageModuleOrder).ThenBy(x => x.StockLocation).ThenBy(x => x.ItemExternalId).AsQueryable();
        }

        /// <summary>
        /// Ranks devices that are neither coil nor open first, then coil, then open. Equal flag
        /// pairs compare as 0 so the ThenBy keys decide; coil against open gives -1, open against a
        /// neither device gives 1.
        /// </summary>
        class CabinetTypeComparer : IComparer<ItemLocationView>
        {
            public int Compare(ItemLocationView x, ItemLocationView y)
            {
                if ((x.IsCoilStorageDevice == y.IsCoilStorageDevice) && (x.IsOpenStorageDevice == y.IsOpenStorageDevice))
                    return 0;

                // Any pair not matched here, including the reverse of each case, returns 1.
                if ((IsNonCoilControlledDevice(x) && !IsNonCoilControlledDevice(y))
                    || (x.IsCoilStorageDevice && y.IsOpenStorageDevice))
                    return -1;

                return 1;
            }
        }

        /// <summary>
        /// Same ranking as CabinetTypeComparer, applied to ClientInventoryItem for
        /// OrderInventories.
        /// </summary>
        class CabinetTypeForInventoryComparer : IComparer<ClientInventoryItem>
        {
            public int Compare(ClientInventoryItem x, ClientInventoryItem y)
            {
                if ((x.IsCoilStorageDevice == y.IsCoilStorageDevice) && (x.IsOpenStorageDevice == y.IsOpenStorageDevice))
                    return 0;

                if ((IsNonCoilControlledDevice(x) && !IsNonCoilControlledDevice(y))
                    || (x.IsCoilStorageDevice && y.IsOpenStorageDevice))
                    return -1;

                return 1;
            }
        }
    }
}
