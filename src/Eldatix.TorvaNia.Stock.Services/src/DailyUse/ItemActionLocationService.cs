/*
 * Works out restock quantities and restock locations for items on a device. Every public entry
 * point loads the legacy custom fields once. It then folds the requested items one by one through
 * private overloads defined in other parts of this partial class, giving each call the results
 * gathered for the items before it. Quantity results are merged per item, rule and lot. Location
 * results are passed to the location iterator, which assigns group IDs and then orders them using
 * the device's restock sort type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Helpers;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class ItemActionLocationService : IItemActionLocationService
    {
        /// <summary>
        /// Collaborators supplied by the constructor. This part uses only the custom field service
        /// and the location iterator; the others are available to the remaining parts of the
        /// partial class.
        /// </summary>
        private readonly IItemActionListService _itemActionListService;
        private readonly IItemActionService _itemActionService;
        private readonly IItemRepository _itemRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IDailyUseSerializedItemInstanceService _dailyUseSerializedItemInstanceService;
        private readonly IItemLocationIteratorService _locationIteratorService;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;

        public ItemActionLocationService(
            IItemActionListService itemActionListService,
            IItemActionService itemActionService,
            IItemRepository itemRepository,
            IDeviceRepository deviceRepository,
            IDailyUseCodeEntityRepository dailyUseCodeEntityRepository,
            IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService,
            IDailyUseSerializedItemInstanceService dailyUseSerializedItemInstanceService,
            IItemLocationIteratorService locationIteratorService, IDailyUseItemCustomFieldValueService itemCustomFieldValueService)
        {
            _itemActionListService = itemActionListService;
            _itemActionService = itemActionService;
            _itemRepository = itemRepository;
            _deviceRepository = deviceRepository;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _dailyUseSerializedItemInstanceService = dailyUseSerializedItemInstanceService;
            _locationIteratorService = locationIteratorService;
            _itemCustomFieldValueService = itemCustomFieldValueService;
        }

        public IQueryable<ItemAvailableQuantity> GetItemQuantitiesForRestock(string deviceId, ItemRestockQuantity[] itemActions)
        {
            // Loaded once here and shared by every per-item call, rather than fetched again for
            // each requested item.
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            // Aggregate threads the running sequence into each per-item call, so every item sees
            // the results already produced for earlier items. ToArray materializes the whole
            // Concat chain once before grouping, so it is not enumerated again for every group.
            return itemActions
                .Aggregate<ItemRestockQuantity, IEnumerable<ItemAvailableQuantity>>(
                    Enumerable.Empty<ItemAvailableQuantity>(),
                    (sequence, item) => sequence.Concat(GetItemQuantitiesForRestock(deviceId, legacyCustomFields, item, sequence)))
                .ToArray()
                .GroupBy(g => new
                {
                    g.Id,
                    g.Rule,
                    g.LotNumber
                })
                .Select(g => new ItemAvailableQuantity
                {
                    Id = g.Key.Id,
                    ItemExternalId = g.First().ItemExternalId,
                    ItemName = g.First().ItemName,
                    Description = g.First().Description,
                    OwnCategory = g.First().OwnCategory,
                    ItemType = g.First().ItemType,
                    CustomFieldValues = g.First().CustomFieldValues,
                    PackageQuantity = g.First().PackageQuantity,
                    Vendor = g.First().Vendor,
                    Manufacturer = g.First().Manufacturer,
                    OrderCode = g.First().OrderCode,
                    ServiceCode = g.First().ServiceCode,
                    BarCode = g.First().BarCode,
                    IsSerialized = g.First().IsSerialized,
                    IsAssembly = g.First().IsAssembly,
                    Rule = g.Key.Rule,
                    SerialNumbers = g.First().SerialNumbers,
                    Quantity = g.First().Quantity,
                    AvailableQuantity = Math.Min(OverflowCheckOperation.Sum(g.Select(x => x.AvailableQuantity)), g.First().Quantity),
                    UnitOfMeasure = g.First().UnitOfMeasure,
                    HasLotNumbersTracking = g.First().HasLotNumbersTracking,
                    HasSpecialHandling = g.First().HasSpecialHandling,
                    LotNumber = g.Key.LotNumber,
                    AssignmentsCount = g.First().AssignmentsCount
                }).AsQueryable();
        }

        /// <summary>
        /// Unlike the create-list variant, this one passes false to the per-item overload and folds
        /// over the requests exactly as they were supplied.
        /// </summary>
        public IQueryable<ItemLocationForItemActionView> GetItemLocationsForRestock(string deviceId, ItemRestockQuantity[] itemActions)
        {
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            RestockQuantitiesGroupped(itemActions);

            // Same accumulate-and-materialize pattern as the quantity method, producing location
            // views instead of quantities.
            var result = itemActions
                .Aggregate<ItemRestockQuantity, IEnumerable<ItemLocationForItemActionView>>(
                    Enumerable.Empty<ItemLocationForItemActionView>(),
                    (sequence, item) => sequence.Concat(GetItemLocationsForRestock(deviceId, legacyCustomFields, item, false, sequence)))
                .ToArray();

            return GroupAndOrderItemLocations(result, GetRestockSortType(deviceId));
        }

        /// <summary>
        /// Merges duplicate requests before folding and passes true to the per-item overload. Apart
        /// from that it builds locations the same way as GetItemLocationsForRestock.
        /// </summary>
        public IQueryable<ItemLocationForItemActionView> GetItemLocationsForRestockCreateList(string deviceId,
            ItemRestockQuantity[] itemActions)
        {
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var result = RestockQuantitiesGroupped(itemActions)
                .Aggregate<ItemRestockQuantity, IEnumerable<ItemLocationForItemActionView>>(
                    Enumerable.Empty<ItemLocationForItemActionView>(),
                    (sequence, item) => sequence.Concat(GetItemLocationsForRestock(deviceId, legacyCustomFields, item, true, sequence)))
                .ToArray();

            return GroupAndOrderItemLocations(result, GetRestockSortType(deviceId));
        }

        /// <summary>
        /// Merges requests that share ItemActionListId, ItemId, LotNumber and Rule into one
        /// request. Quantities are summed, so 2 and 3 for the same key become 5. Only the first
        /// request's SerialNumbers are kept; serial numbers on the other merged requests are not
        /// carried over.
        /// </summary>
        private ItemRestockQuantity[] RestockQuantitiesGroupped(ItemRestockQuantity[] itemActions)
        {
            return itemActions.GroupBy(x => new { x.ItemActionListId, x.ItemId, x.LotNumber, x.Rule })
                .Select(x => new ItemRestockQuantity
                {
                    ItemActionListId = x.Key.ItemActionListId,
                    ItemId = x.Key.ItemId,
                    LotNumber = x.Key.LotNumber,
                    Quantity = x.Sum(c => c.Quantity),
                    Rule = x.Key.Rule,
                    SerialNumbers = x.First().SerialNumbers
                })
                .ToArray();
        }

        /// <summary>
        /// Groups and orders locations that the caller already has, using the device's restock sort
        /// type. The result is materialized to an array before it is returned.
        /// </summary>
        public IEnumerable<ItemLocationForItemActionView> GroupAndOrderLocationsForRestock(string deviceId, ItemLocationForItemActionView[] itemActions)
        {
            var result = GroupAndOrderItemLocations(itemActions, GetRestockSortType(deviceId));

            return result.ToArray();
        }

        /// <summary>
        /// Shared by all restock location paths. A null sortType is passed unchanged to both
        /// iterator calls.
        /// </summary>
        public IQueryable<ItemLocationForItemActionView> GroupAndOrderItemLocations(IEnumerable<ItemLocationForItemActionView> locations, ManipulationSortType? sortType)
        {
            // Group IDs are assigned on the same location objects before they are ordered.
            // OrderLocations therefore receives the sequence after CalculateGroupIDs has run, so
            // the two calls must stay in this order.
            _locationIteratorService.CalculateGroupIDs(locations, sortType);

            var orderedLocations = _locationIteratorService.OrderLocations(locations, sortType);

            return orderedLocations;
        }
    }
}
