/*
 * Builds a device's recycle list from picks being given back, and records recycle returns against
 * those picks. GetLocationForRecycleCreateList groups the returned picks by item and lot number.
 * It fills one view per group with item details and the device's recycle location, then uses
 * LinkPicksToLocations to attach the contributing picks as that view's source. Add takes such a
 * source and turns each of its picks into its own Return copy, updates the pick, stores a
 * ReturnedQuantity row and inserts a recycle event for it. Both methods read the current thread
 * principal, for locale or for user details.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.DailyUse;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Extensions;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;
using Eldatix.TorvaNia.Stock.Services.DailyUse.Extensions;
using Pick = Eldatix.TorvaNia.Stock.DailyUse.Pick;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class RecycleService : EntityService<Recycle>, IRecycleService
    {
        private readonly IRecycleEventService _eventService;
        private readonly IDailyUseStockLocationService _stockLocationService;
        private readonly IItemLocationIteratorService _locationIteratorService;
        private readonly IPickRepository _pickRepository;
        private readonly IReturnedQuantityRepository _returnedQuantityRepository;
        private readonly Infrastructure.Contracts.Repositories.IItemRepository _itemRepository;
        private readonly Infrastructure.Contracts.Repositories.IDeviceRepository _deviceRepository;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly ISettingsViewRepository _settings;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;

        /// <summary>
        /// Used by Copy to clone the incoming Return once per source pick in Add.
        /// </summary>
        private ObjectCopier _copier;

        public RecycleService(
            IDailyUseStockLocationService stockLocationService,
            IItemLocationIteratorService locationIteratorService,
            IRecycleEventService recycleEventService,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            IDailyUseCodeEntityRepository dailyUseCodeEntityRepository,
            IPickRepository pickRepository,
            IReturnedQuantityRepository returnedQuantityRepository,
            Infrastructure.Contracts.Repositories.IItemRepository itemRepository,
            Infrastructure.Contracts.Repositories.IDeviceRepository deviceRepository,
            IVendorSettingsRepository vendorSettingsRepository,
            ISettingsViewRepository settings,
            ObjectCopier copier)
            : base(null, copier)
        {
            _stockLocationService = stockLocationService;
            _locationIteratorService = locationIteratorService;
            _eventService = recycleEventService;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _pickRepository = pickRepository;
            _returnedQuantityRepository = returnedQuantityRepository;
            _itemRepository = itemRepository;
            _deviceRepository = deviceRepository;
            _vendorSettingsRepository = vendorSettingsRepository;
            _settings = settings;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _copier = copier;
        }

        /// <summary>
        /// Returns one view per distinct item and lot number among the returned picks, all placed
        /// in the device's one recycle location, or an empty result when the device has none.
        /// returnedQuantities must hold each PickId at most once, because it is turned into a
        /// dictionary keyed by PickId.
        /// </summary>
        public IQueryable<ItemLocationForReturnView> GetLocationForRecycleCreateList(
            string deviceId,
            IReadOnlyCollection<PickForReturnView> returnedQuantities)
        {
            var locations = _stockLocationService.GetLocationsForRecycle(deviceId);

            if (locations == null)
            {
                return Enumerable.Empty<ItemLocationForReturnView>().AsQueryable();
            }

            var returnedQuantitiesByPickId =
                returnedQuantities.ToDictionary(x => x.PickId);

            // Returned entries whose pick is not found here belong to no group, so their
            // quantities never reach a view.
            var eligiblePicks = _pickRepository.Get()
                .Where(x => returnedQuantitiesByPickId.Keys.Contains(x.Id))
                .Select(x => new { x.Id, x.ItemId, x.LotNumber })
                .ToArray();

            // Picks of the same item and lot form one view. For example, three picks of item X,
            // two with lot L1 and one with lot L2, give two views.
            var picksGroupedByItemLotNumber = eligiblePicks
                .GroupBy(x => new { x.ItemId, x.LotNumber })
                .ToArray();

            var itemIds = eligiblePicks
                .Select(x => x.ItemId)
                .Distinct()
                .ToArray();

            var itemsById = _itemRepository.Get().Where(x => itemIds.Contains(x.Id)).ToDictionary(x => x.Id);

            var locale = Thread.CurrentPrincipal.GetLocale();
            // A lookup yields an empty sequence for an item without a barcode, so the
            // FirstOrDefault call on it below gives null instead of throwing.
            var itemCodesById = _dailyUseCodeEntityRepository.Get().Where(x => x.CodeType == CodeType.BarCode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);
            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
            var itemsLocationsListViews = new List<ItemLocationForReturnView>();

            foreach (var itemLotNumber in picksGroupedByItemLotNumber)
            {
                // Prefers the translation for the user's locale and falls back to the "Default"
                // culture. With neither, Description stays null.
                var translation =
                    itemsById[itemLotNumber.Key.ItemId].Translations.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale) ??
                    itemsById[itemLotNumber.Key.ItemId].Translations.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default");

                var pickIds = itemLotNumber.Select(x => x.Id);

                var itemLocationView = new ItemLocationForReturnView();

                itemLocationView.ItemId = itemLotNumber.Key.ItemId;
                itemLocationView.ItemExternalId = itemsById[itemLotNumber.Key.ItemId].ExternalId;
                itemLocationView.ItemName = itemsById[itemLotNumber.Key.ItemId].Name;
                itemLocationView.IsSerialized = itemsById[itemLotNumber.Key.ItemId].IsSerialized;
                itemLocationView.IsAssembly = itemsById[itemLotNumber.Key.ItemId].IsAssembly;
                itemLocationView.ItemType = itemsById[itemLotNumber.Key.ItemId].Type;
                itemLocationView.OwnCategory = itemsById[itemLotNumber.Key.ItemId].Category?.Name;
                // Items without a package quantity count as packages of one.
                itemLocationView.PackageQuantity =
                    itemsById[itemLotNumber.Key.ItemId].PackageQuantity.GetValueOrDefault(1);
                itemLocationView.CustomFieldValues = itemsById[itemLotNumber.Key.ItemId].CustomFieldValues.ToSFIViews(
                    legacyCustomFields, itemsById[itemLotNumber.Key.ItemId].CustomField1, itemsById[itemLotNumber.Key.ItemId].CustomField2, itemsById[itemLotNumber.Key.ItemId].CustomField3);
                itemLocationView.Vendor = itemsById[itemLotNumber.Key.ItemId].VendorItem?.VendorName;
                itemLocationView.Manufacturer = itemsById[itemLotNumber.Key.ItemId].ManufacturerItem?.ManufacturerName;
                itemLocationView.OrderCode = itemsById[itemLotNumber.Key.ItemId].VendorItem?.OrderCode;
                itemLocationView.ServiceCode = itemsById[itemLotNumber.Key.ItemId].HasServiceCalibration ? itemsById[itemLotNumber.Key.ItemId].ServiceCalibration.Code : null;
                // The vendor barcode wins. Otherwise the first barcode code stored for the item is
                // used.
                itemLocationView.BarCode = itemsById[itemLotNumber.Key.ItemId].VendorItem?.BarCode ?? itemCodesById[itemLotNumber.Key.ItemId].FirstOrDefault();
                // Every view gets the same location fields, since the device yields a single
                // recycle location object.
                itemLocationView.LocationId = locations.LocationId;
                itemLocationView.LocationName = locations.LocationName;
                itemLocationView.LocationPosition = locations.LocationPosition;
                itemLocationView.LocationDimension = locations.LocationDimension;
                itemLocationView.StorageModuleName = locations.StorageModuleName;
                itemLocationView.StorageDeviceId = locations.StorageDeviceId;
                itemLocationView.StorageDeviceName = locations.StorageDeviceName;
                itemLocationView.StorageDeviceManufacturer = locations.StorageDeviceManufacturer;
                itemLocationView.IsOpenStorageDevice = locations.IsOpenStorageDevice;
                itemLocationView.IsCoilStorageDevice = false;
                // A module counts as controlled exactly when the storage device is not open, while
                // coil storage is never reported in this flow.
                itemLocationView.IsControlledStorageModule = !locations.IsOpenStorageDevice;
                itemLocationView.StorageModuleOrder = locations.StorageModuleOrder;
                itemLocationView.Capabilities = locations.Capabilities;
                // Total of the returned quantities of this group's picks; e.g. picks returning 2
                // and 3 give 5. LinkPicksToLocations below splits exactly this total back across
                // the same picks, so none is left over.
                itemLocationView.Quantity = returnedQuantities
                    .Where(x => pickIds.Contains(x.PickId))
                    .Sum(x => x.Quantity);
                itemLocationView.Description = translation?.TranslationEntry.Translation;
                itemLocationView.LocationRule = LocationAssignmentRule.FreeOrNoControlLocations;
                itemLocationView.LotNumber = itemLotNumber.Key.LotNumber;
                itemLocationView.HasLotNumbersTracking = itemsById[itemLotNumber.Key.ItemId].HasLotNumbersTracking;
                // Fills the view's Source with the group's picks in place. The returned array is
                // not kept because the view itself is changed.
                LinkPicksToLocations(itemLotNumber.Select(
                        y => (
                            y.Id,
                            returnedQuantitiesByPickId[y.Id].Reason,
                            returnedQuantitiesByPickId[y.Id].Quantity)).ToArray(),
                    new ItemLocationForReturnView[] { itemLocationView });
                itemsLocationsListViews.Add(itemLocationView);
            }

            // Group ids are computed over the complete list before it is ordered for the caller.
            _locationIteratorService.CalculateGroupIDs(itemsLocationsListViews);
            return _locationIteratorService.OrderLocations(itemsLocationsListViews);
        }

        /// <summary>
        /// Creates one Return per pick in entity.Source.Picks, each a copy of entity carrying that
        /// pick's quantity, lot and serial number. For each it also saves the pick, adds a
        /// ReturnedQuantity row and inserts a recycle event. The created Returns come back in
        /// source order.
        /// </summary>
        public IEnumerable<Return> Add(Return entity, string deviceId, string transactionId)
        {
            var pickIds = entity.Source.Picks.Select(x => x.PickId).ToArray();

            var picks = _pickRepository.Get()
                .Where(p => pickIds.Contains(p.Id))
                .Include(x => x.CostAllocations)
                .ToDictionary(x => x.Id);

            // All source picks must belong to one item. Single throws when they span several items
            // or when no pick was found.
            entity.ItemId = picks.Select(x => x.Value.ItemId).Distinct().Single();

            var item = _itemRepository.Get(entity.ItemId);
            var device = _deviceRepository.Get(deviceId);
            // Exactly one settings row is expected, and Single throws otherwise.
            var settings = _settings.Get().Single();
            var returns = new List<Return>();
            // First throws when the entity's stock location is not among the device's locations.
            var stockLocationView = _stockLocationService.GetEntitiesViews(deviceId)
                .First(x => x.Id == entity.StockLocationId);

            // Every source pick gets its own copy of entity. The indexer throws
            // KeyNotFoundException when a source pick id was not loaded above.
            var returnToPick = entity.Source.Picks.Select(x => (Copy(entity), picks[x.PickId], x.Quantity)).ToArray();

            for (int i = 0; i < returnToPick.Length; i++)
            {
                var (@return, pick, quantity) = returnToPick[i];
                @return.Id = Guid.NewGuid().ToString();
                @return.UserName = Thread.CurrentPrincipal.GetUserName();
                @return.UserGroupName = Thread.CurrentPrincipal.GetRole();
                // Keeps a timestamp supplied on the entity, otherwise uses the current UTC time.
                @return.CreatedOn = entity.CreatedOn ?? DateTimeOffset.UtcNow;
                @return.DeviceId = deviceId;
                returns.Add(@return);
                // The path is built from this single pick's cost allocations, and is null when the
                // pick has none.
                @return.CostAllocationPath = pick.CostAllocations != null
                    ? new[] { pick }.GroupBy(x => x.CostAllocations.GetKey()).CreateCostAllocationsPaths()?.FirstOrDefault()
                    : null;
                @return.SerialNumber = pick.SerialNumber;
                @return.Quantity = quantity;
                @return.LotNumber = pick.LotNumber;
                // Called once path, serial, quantity and lot are set, and before the event below
                // reads @return.CostAllocations.
                @return.UpdateCostAllocations();
                // Stamps the pick with the numeric application version only when it has none yet,
                // before the pick is saved.
                pick.CreatedIn ??= ApplicationConfiguration.GetNumericApplicationVersion();
                _pickRepository.Update(pick, pick.Id);
                // Records how much of this pick was given back on this device.
                _returnedQuantityRepository.Add(new ReturnedQuantity
                {
                    DeviceId = deviceId,
                    PickId = pick.Id,
                    Quantity = @return.Quantity
                });

                // No vendor settings are looked up when the item has no vendor id.
                var vendorSettings = string.IsNullOrEmpty(item.VendorItem?.VendorId) ? null : _vendorSettingsRepository.Get(item.VendorItem.VendorId);
                var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();
                var sfiItemCustomFields = _itemCustomFieldValueService.GetSfiItemCustomFields(legacyCustomFields);
                // The event is filled from the original entity, then overridden below with this
                // pick's own lot, quantity, reason and cost allocations.
                var e = new RecycleEvent().FillEvent(
                        entity,
                        EventType.Recycle,
                        device,
                        item,
                        sfiItemCustomFields,
                        item.GetSFIItemCustomFieldValues(legacyCustomFields),
                        null,
                        null,
                        vendorSettings,
                        settings)
                    .FillCostAllocations(@return.CostAllocations);
                e.LotNumber = pick.LotNumber;
                e.DeviceId = e.DeviceId ?? deviceId;
                // Recycle events carry a zero total price and no quantity before the transaction.
                e.TotalPrice = default(decimal);
                // The reason comes from the source entry of the copy whose PickId matches this
                // pick.
                e.Reason = @return.Source.Picks.FirstOrDefault(x => x.PickId == pick.Id)?.Reason;
                e.Quantity = @return.Quantity;
                e.QuantityBeforeTransaction = null;
                e.StockLocationRule = @return.LocationRule?.ToString();
                e.StockLocationName = stockLocationView.DisplayName;
                e.TransactionId = transactionId;
                _eventService.Insert(e);
            }

            return returns;
        }

        /// <summary>
        /// Splits each location's Quantity across the returned picks in list order, always taking
        /// from the first pick with quantity left, and stores the result as that location's Source.
        /// Remaining amounts carry over from one location to the next. For example, picks A=3 and
        /// B=2 with a location needing 4 give A 3 and B 1, leaving 1 of B for a later location.
        /// When a location asks for more than remains, First throws InvalidOperationException. A
        /// Quantity of zero or less gives an empty pick list.
        /// </summary>
        private static ItemLocationForReturnView[] LinkPicksToLocations(
            IReadOnlyCollection<(string Id, string Reason, int Quantity)> returnedPicks,
            ItemLocationForReturnView[] locationsForReturn)
        {
            // Keyed by the whole tuple, so two entries with equal id, reason and quantity would
            // make ToDictionary throw.
            var remainingQuantities = returnedPicks.ToDictionary(x => x, x => x.Quantity);

            foreach (var itemLocationView in locationsForReturn)
            {
                var sourcePicks = new List<ReturnSourcePick>();

                var quantityToMove = itemLocationView.Quantity;

                while (quantityToMove > 0)
                {
                    var pick = returnedPicks.First(x => remainingQuantities[x] > 0);

                    var quantity = Math.Min(quantityToMove, remainingQuantities[pick]);

                    sourcePicks.Add(new ReturnSourcePick
                    {
                        PickId = pick.Id,
                        Reason = pick.Reason,
                        Quantity = quantity,
                        SerialNumber = null
                    });

                    quantityToMove -= quantity;
                    remainingQuantities[pick] -= quantity;
                }

                itemLocationView.Source = new ReturnSource
                {
                    Picks = sourcePicks
                };
                // SerialNumbers are always null for Recycle flow
                itemLocationView.SerialNumbers = null;


            }

            return locationsForReturn;
        }

        /// <summary>
        /// Builds a new Return whose properties the ObjectCopier fills from the given one, so each
        /// pick in Add gets a separate Return to change.
        /// </summary>
        private Return Copy(Return @return)
        {
            Return result = new Return();

            _copier.CopyProperties(@return, result);

            return result;
        }
    }
}
