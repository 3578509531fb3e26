/*
 * Turns vending-machine transactions, each a dispensed quantity at a storage-device location, into
 * stock bookings: picks, restocks, returns, withdraws, or inventory corrections. Every
 * ConsumeTransactions overload loops the transactions and first resolves an item location
 * assignment through GetItemLocationAssignment, skipping any that cannot be resolved. A positive
 * QtyDispensed is treated as stock taken out and a negative one as stock put in. When a
 * transaction matches the master action's item or location, the matching action is built with the
 * OperationService helpers; otherwise only a signed inventory delta is booked.
 */
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Helpers;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Crosscutting;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.DailyUse.Vending;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Vending
{
    /// <summary>
    /// Each overload shares the same resolve-then-classify loop but applies its own matching rule
    /// against the master action. Null or zero QtyDispensed falls through every comparison, so such
    /// a transaction books nothing unless a Lantario check skips it first.
    /// </summary>
    public sealed class VendingTransactionService : OperationService, IVendingTransactionService
    {
        /// <summary>
        /// Supplies the per-device assignments that GetItemLocationAssignment filters by location.
        /// </summary>
        private readonly IDailyUseItemLocationAssignmentService _itemLocationAssignmentService;

        /// <summary>
        /// Maps a transaction's StorageDeviceId to the device whose DeviceId keys the assignment
        /// lookup.
        /// </summary>
        private readonly IStorageDeviceRepository _storageDeviceRepository;

        /// <summary>
        /// Receives the warning event written when no assignment matches a transaction.
        /// </summary>
        private readonly ISystemEventService _systemEventService;

        /// <summary>
        /// The pick, return, restock, withdraw, inventory and assignment services and the copier go
        /// to the base class; the restock overload later posts through the inherited
        /// _restockService.
        /// </summary>
        public VendingTransactionService(IPickService pickService, IReturnService returnService,
            IRestockService restockService, IWithdrawService withdrawService, IInventoryService inventoryService,
            IDailyUseInventoryItemAssignmentService inventoryItemAssignmentService,
            IDailyUseItemLocationAssignmentService itemLocationAssignmentService,
            IStorageDeviceRepository storageDeviceRepostiory, ISystemEventService systemEventService, ObjectCopier objectCopier)
            : base(pickService, returnService, restockService, withdrawService, inventoryService, inventoryItemAssignmentService, objectCopier)
        {
            _itemLocationAssignmentService = itemLocationAssignmentService;
            _storageDeviceRepository = storageDeviceRepostiory;
            _systemEventService = systemEventService;
        }

        /// <summary>
        /// When pickListId is set, only transactions at the master pick's location become picks,
        /// and stock moved at other locations is booked as inventory. The returned picks are those
        /// built by CreatePick for the accepted transactions.
        /// </summary>
        public IReadOnlyCollection<Pick> ConsumeTransactions(string transactionId, string pickListId, Pick masterPick,
            IReadOnlyCollection<VendingTransaction> transactions)
        {
            var newPicks = new List<Pick>();

            foreach (var transaction in transactions)
            {
                var itemLocationAssignment = GetItemLocationAssignment(transaction);
                if (itemLocationAssignment == null)
                {
                    continue;
                }

                // For the Lantario family this runs before the station scaling, so a null quantity
                // or another location is dropped before anything is booked.
                if (StorageDeviceType.IsLantarioFamily(itemLocationAssignment.Location.StorageDevice.Manufacturer) 
                    && (transaction.QtyDispensed == null
                    || transaction.StockLocationId != masterPick.StockLocationId))
                {
                    // Ignore events that have not dispensed (besides lantario duplicate call)
                    continue;
                }

                // NOTE: Special case for staywing stations
                if (itemLocationAssignment.Location.StorageDevice.DeviceType == DeviceType.Station)
                {
                    // Staywings are automated, need to multiply with package quantity.
                    var packageQuantity = itemLocationAssignment.Item.PackageQuantity ?? 1;
                    // The multiplication writes back into the caller's transaction object, e.g. 2
                    // dispensed with package quantity 10 becomes 20. A null quantity stays null,
                    // since lifted arithmetic on null yields null.
                    transaction.QtyDispensed *= packageQuantity;
                }

                if (transaction.QtyDispensed > 0)
                {
                    // A null pickListId comes from the overload without a pick list and accepts
                    // every location.
                    if (pickListId == null || transaction.StockLocationId == masterPick.StockLocationId)
                    {
                        // The pick must not drive the assignment below zero, so the shortfall is
                        // added first; e.g. quantity 3 and 5 dispensed books +2, then a pick of 5.
                        if (itemLocationAssignment.Quantity < transaction.QtyDispensed)
                        {
                            CreateInventory(transactionId, itemLocationAssignment, (int)transaction.QtyDispensed - itemLocationAssignment.Quantity, "Quantity changed: picked more than available");
                        }

                        newPicks.AddRange(CreatePick(transactionId, pickListId, masterPick, itemLocationAssignment, (int)transaction.QtyDispensed));
                    }
                    else
                    {
                        // Stock taken from a location outside the pick list's location is booked
                        // as a negative delta, e.g. 4 dispensed gives -4.
                        CreateInventory(transactionId, itemLocationAssignment, -(int)transaction.QtyDispensed, $"[{itemLocationAssignment.Location.StorageDevice.Manufacturer}] Quantity changed during pick");
                    }
                }
                else if (transaction.QtyDispensed < 0)
                {
                    // Negating the negative quantity gives a positive delta, e.g. -3 dispensed
                    // adds 3 to the assignment.
                    CreateInventory(transactionId, itemLocationAssignment, -(int)transaction.QtyDispensed, $"[{itemLocationAssignment.Location.StorageDevice.Manufacturer}] Quantity changed during pick");
                }
            }

            return newPicks;
        }

        /// <summary>
        /// Passes a null pick list, so the location check in the main overload accepts every
        /// transaction with a positive quantity.
        /// </summary>
        public IReadOnlyCollection<Pick> ConsumeTransactions(string transactionId, Pick masterPick,
            IReadOnlyCollection<VendingTransaction> transactions) =>
            ConsumeTransactions(transactionId, null, masterPick, transactions);

        /// <summary>
        /// Removals during restock become negative inventory deltas. Additions become restocks only
        /// when the item is among the triplet's entities, and those restocks are posted together in
        /// one AddMany call.
        /// </summary>
        public IReadOnlyCollection<ItemActionView> ConsumeTransactions(string transactionId, ActionRestockTriplet triplet,
           IReadOnlyCollection<VendingTransaction> transactions)
        {
            var newRestocks = new List<Restock>();

            foreach (var transaction in transactions)
            {
                var assignment = GetItemLocationAssignment(transaction);
                if (assignment == null)
                {
                    continue;
                }

                if (transaction.QtyDispensed > 0)
                {
                    CreateInventory(transactionId, assignment, -(int)transaction.QtyDispensed, $"[{assignment.Location.StorageDevice.Manufacturer}] Quantity changed during restock");
                }
                else if (transaction.QtyDispensed < 0)
                {
                    // Check if product is correct product, otherwise post a return action instead of restock

                    if (triplet.Entities.All(x => x.ItemId != assignment.ItemId))
                    {
                        // HACK: Add inventory is faster, but loses audit. Delta will have to do
                        CreateInventory(transactionId, assignment, -(int)transaction.QtyDispensed, $"[{assignment.Location.StorageDevice.Manufacturer}] Quantity changed during restock");
                    }
                    else
                    {
                        // Single requires exactly one triplet entity with this ItemId; two
                        // entities for the same item would throw here.
                        var master = triplet.Entities.Single(x => x.ItemId == assignment.ItemId);
                        newRestocks.Add(CreateRestockModel(master, assignment, -(int)transaction.QtyDispensed));
                        // Logs the restocked quantity as a positive number, together with the
                        // current principal's customer id and user name.
                        StockEventSource.DailyUseInstanceLog.VendingReturnCreated(
                            Thread.CurrentPrincipal.GetCustomerId(),
                            assignment.Item?.ToString(),
                            assignment.Location?.ToString(),
                            -(int)transaction.QtyDispensed,
                            Thread.CurrentPrincipal.GetUserName(),
                            transactionId);
                    }
                }
            }

            // Returns early so AddMany is not called with an empty restock list.
            if (!newRestocks.Any())
            {
                return new ItemActionView[0];
            }


            // Wraps all collected restocks in one new triplet that keeps the original ItemAction
            // and Type, then returns the views produced by the restock service.
            return _restockService.AddMany(new ActionRestockTriplet[] { new ActionRestockTriplet(triplet.ItemAction, newRestocks, triplet.Type) }, null, transactionId).ToArray();
        }

        /// <summary>
        /// Like the triplet overload but matched against a single master restock; the built
        /// restocks are returned to the caller rather than posted here.
        /// </summary>
        public IReadOnlyCollection<Restock> ConsumeTransactions(string transactionId, Restock masterRestock,
            IReadOnlyCollection<VendingTransaction> transactions)
        {
            var newRestocks = new List<Restock>();

            foreach (var transaction in transactions)
            {
                var assignment = GetItemLocationAssignment(transaction);
                if (assignment == null)
                {
                    continue;
                }

                // Removal during a restock never becomes a restock and only lowers the assignment
                // by the dispensed amount.
                if (transaction.QtyDispensed > 0)
                {
                    CreateInventory(transactionId, assignment, -(int)transaction.QtyDispensed, $"[{assignment.Location.StorageDevice.Manufacturer}] Quantity changed during restock");
                }

                else if (transaction.QtyDispensed < 0)
                {
                    // Check if product is correct product, otherwise post a return action instead of restock
                    if (assignment.ItemId != masterRestock.ItemId)
                    {
                        // HACK: Add inventory is faster, but loses audit. Delta will have to do
                        CreateInventory(transactionId, assignment, -(int)transaction.QtyDispensed, $"[{assignment.Location.StorageDevice.Manufacturer}] Quantity changed during restock");
                    }
                    else
                    {
                        newRestocks.Add(CreateRestock(transactionId, masterRestock, assignment, -(int)transaction.QtyDispensed));
                    }
                }
            }

            return newRestocks;
        }

        /// <summary>
        /// Mirrors the single-restock overload. Additions of the master return's item become
        /// returns, while removals and additions of other items become inventory deltas.
        /// </summary>
        public IReadOnlyCollection<Return> ConsumeTransactions(string transactionId, Return masterReturn,
            IReadOnlyCollection<VendingTransaction> transactions)
        {
            var newReturns = new List<Return>();

            foreach (var transaction in transactions)
            {
                var assignment = GetItemLocationAssignment(transaction);
                if (assignment == null)
                {
                    continue;
                }

                if (transaction.QtyDispensed > 0)
                {
                    CreateInventory(transactionId, assignment, -(int)transaction.QtyDispensed, $"[{assignment.Location.StorageDevice.Manufacturer}] Quantity changed during return");
                }

                else if (transaction.QtyDispensed < 0)
                {
                    // Check if product is correct product, otherwise post an inventory change instead of return
                    if (assignment.ItemId != masterReturn.ItemId)
                    {
                        // HACK: Add inventory is faster, but loses audit. Delta will have to do
                        CreateInventory(transactionId, assignment, -(int)transaction.QtyDispensed, $"[{assignment.Location.StorageDevice.Manufacturer}] Quantity changed during return");
                    }
                    else
                    {
                        newReturns.Add(CreateReturn(transactionId, masterReturn, assignment, -(int)transaction.QtyDispensed));
                    }
                }
            }

            return newReturns;
        }

        /// <summary>
        /// Branch order matters: additions go first, then removals of a different item, and only
        /// then removals of the master's item, which become withdraws.
        /// </summary>
        public IReadOnlyCollection<Withdraw> ConsumeTransactions(string transactionId, Withdraw masterWithdraw,
            IReadOnlyCollection<VendingTransaction> transactions)
        {
            var newWithdraws = new List<Withdraw>();

            foreach (var transaction in transactions)
            {
                var assignment = GetItemLocationAssignment(transaction);
                if (assignment == null)
                {
                    continue;
                }

                // Same Lantario filter as in the pick overload. Here it compares against the
                // withdraw's location, and there is no package scaling for stations.
                if (StorageDeviceType.IsLantarioFamily(assignment.Location.StorageDevice.Manufacturer)
                    && (transaction.QtyDispensed == null
                    || transaction.StockLocationId != masterWithdraw.StockLocationId))
                {
                    // Ignore events that have not dispensed (besides lantario duplicate call)
                    continue;
                }

                if (transaction.QtyDispensed < 0)
                {
                    CreateInventory(transactionId, assignment, -(int)transaction.QtyDispensed, $"[{assignment.Location.StorageDevice.Manufacturer}] Quantity changed during remove item from location / device");
                }
                else if (transaction.QtyDispensed > 0 && masterWithdraw.ItemId != assignment.ItemId)
                {
                    CreateInventory(transactionId, assignment, -(int)transaction.QtyDispensed, $"[{assignment.Location.StorageDevice.Manufacturer}] Quantity changed during remove item from location / device");
                }
                else if (transaction.QtyDispensed > 0) // This means masterWithdraw is otherwise correct (same item)
                {
                    // Tops up the assignment by the shortfall before withdrawing, e.g. quantity 1
                    // and 4 dispensed books +3, then a withdraw of 4.
                    if (assignment.Quantity < transaction.QtyDispensed)
                    {
                        CreateInventory(transactionId, assignment, (int)transaction.QtyDispensed - assignment.Quantity, "Quantity changed: withdrawn more than available");
                    }

                    newWithdraws.Add(CreateWithdraw(transactionId, masterWithdraw, assignment, (int)transaction.QtyDispensed));
                }
            }

            return newWithdraws;
        }

        /// <summary>
        /// Returns the assignment at the transaction's location on its device, or null after
        /// logging a warning when none matches.
        /// </summary>
        private ItemLocationAssignmentView GetItemLocationAssignment(
            VendingTransaction transaction)
        {
            // A device is looked up per transaction, so every transaction costs one repository
            // read plus one assignment query.
            var storageDevice = _storageDeviceRepository.Get(transaction.StorageDeviceId);
            var tmpAssignments = _itemLocationAssignmentService
                .GetEntitiesIncludedViews(storageDevice.DeviceId)
                .Where(x => x.LocationId == transaction.StockLocationId)
                .ToArray();

            // Grabbing the single, single without predicate does not work since assignments are not filtered on inlog or not
            var itemLocationAssignment = tmpAssignments.Length == 1
                ? tmpAssignments[0]
                : tmpAssignments.FirstOrDefault(x => x.Rule == transaction.LocationRule);

            if (itemLocationAssignment == null)
            {
                // A null quantity is logged as 0 here, while the system event message below shows
                // it as an empty value.
                StockEventSource.DailyUseInstanceLog.VendingAssignmentNotFound(Thread.CurrentPrincipal.GetCustomerId(),
                    nameof(VendingTransaction), transaction.StockLocationId, transaction.QtyDispensed ?? 0);

                _systemEventService.Insert(SystemEvent.CreateSystemWarningEvent(EventCategory.Stock, "Stock", "Missing assignment",
                    storageDevice.DeviceId, $"Item location assignment not found for vending action on location '{transaction.StockLocationId}', quantity '{transaction.QtyDispensed}'"));

                return null;
            }

            return itemLocationAssignment;
        }
    }
}
