/*
 * Keeps daily-use item-to-location assignments aligned with the linked item location assignment
 * records, and builds withdraw lists from assignment views. Add, Update and Delete all pass
 * entities through the private Update(entity) helper. That helper settles the Id, copies the
 * linked record's version, zeroes the quantity of serialized items and defaults the change reason.
 * After a successful save of a non-deleted entity, if any storage device has a particular
 * manufacturer value, the saved view is sent to the trajectory service and the call blocks until
 * that finishes. Delete only marks entities as deleted, and MoveAssignments chains an add, a
 * serial-instance relocation and that delete.
 */
namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Resources;
    using Eldatix.TorvaNia.Integration.Apex.Client.Models;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Integration;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
    using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Extensions;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
    using Eldatix.TorvaNia.Stock.Lookups;
    using Events.Contracts.Services;
    using Extensions;
    using Eldatix.TorvaNia.Security;
    using Eldatix.TorvaNia.Infrastructure.Data;

    public partial class DailyUseItemLocationAssignmentService
        : StockEntityService<DailyUseItemLocationAssignment>, IDailyUseItemLocationAssignmentService
    {
        /// <summary>
        /// Built from the same constructor argument as the base class repository, but kept under
        /// its own interface type so that Undelete can be called through it.
        /// </summary>
        private readonly IDailyUseItemLocationAssignmentRepository _repository;
        /// <summary>
        /// Linked item location assignment records, used by the Update(entity) helper to find the
        /// Id and version for each daily-use entity.
        /// </summary>
        private readonly IItemLocationAssignmentRepository _itemLocationAssignmentRepository;
        private readonly IItemRepository _itemRepository;
        private readonly IStorageDeviceRepository _storageDeviceRepository;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        private readonly IItemLocationQuantityRepository _locationQuantityRepository;

        private readonly IDailyUseSerializedItemInstanceService _serializedItemInstanceService;
        private readonly IDailyUseStockLocationService _dailyUseStockLocationService;
        private readonly ITrajectoryLocationAssignmentService _trajectoryLocationAssignmentService;
        private readonly IPlacementEventService _placementEventService;
        private readonly IItemLocationIteratorService _locationIteratorService;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
        private readonly ISettingsViewRepository _settings;

        private readonly IVendorSettingsRepository _vendorSettings;
        private readonly ObjectCopier _copier;

        public DailyUseItemLocationAssignmentService(
            IDailyUseItemLocationAssignmentRepository repository,
            IItemLocationAssignmentRepository itemLocationAssignmentRepository,
            IItemRepository itemRepository,
            IStorageDeviceRepository storageDeviceRepository,
            IDailyUseCodeEntityRepository dailyUseCodeEntityRepository,
            IDailyUseStockLocationService dailyUseStockLocationService,
            IItemLocationQuantityRepository locationQuantityRepository,
            IDailyUseSerializedItemInstanceService serializedItemInstanceService,
            ITrajectoryLocationAssignmentService trajectoryLocationAssignmentService,
            IPlacementEventService placementEventService,
            IItemLocationIteratorService locationIteratorService,
            IDailyUseItemCustomFieldValueService itemCustomFieldValueService,
            ISettingsViewRepository settings,
            IVendorSettingsRepository vendorSettings,
            ObjectCopier copier)
            : base(repository, copier)
        {
            _repository = repository;
            _itemLocationAssignmentRepository = itemLocationAssignmentRepository;
            _itemRepository = itemRepository;
            _storageDeviceRepository = storageDeviceRepository;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _dailyUseStockLocationService = dailyUseStockLocationService;
            _locationQuantityRepository = locationQuantityRepository;
            _serializedItemInstanceService = serializedItemInstanceService;
            _trajectoryLocationAssignmentService = trajectoryLocationAssignmentService;
            _placementEventService = placementEventService;
            _locationIteratorService = locationIteratorService;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _vendorSettings = vendorSettings;
            _settings = settings;
            _copier = copier;
        }

        /// <summary>
        /// Runs the helper first so that a new entity already carries an Id. That Id is reused from
        /// a matching linked assignment when one exists, which lets the lookup below find a
        /// daily-use row stored earlier under the same key.
        /// </summary>
        public override void Add(DailyUseItemLocationAssignment item)
        {
            var updatedItem = Update(item);
            var itemLocationAssignment = Repository.Get(updatedItem.Id);
            if (itemLocationAssignment == null)
            {
                base.Add(updatedItem);
            }
            else
            {
                // A soft-deleted row is restored before it is overwritten, so adding the same
                // item, location and rule again brings the old row back instead of creating a
                // second one.
                if (itemLocationAssignment.IsDeleted)
                {
                    _repository.Undelete(itemLocationAssignment.Id);
                }

                updatedItem.Version = null;
                base.Update(updatedItem, updatedItem.Id);
            }

            if (!updatedItem.IsDeleted)
            {
                // This checks every storage device, not only the device of this assignment's
                // location, so one matching device turns on synchronization for every save.
                if (_storageDeviceRepository.Get().Any(x => x.Manufacturer == "MegaStore"))
                {
                    // Single throws if the saved entity does not appear exactly once among the
                    // included views. Wait blocks the caller until synchronization ends and
                    // rethrows any failure as an AggregateException.
                    var itemLocationAssignmentView = GetEntitiesIncludedViews(null).Single(x => x.Id == updatedItem.Id);
                    _trajectoryLocationAssignmentService.SynchronizeItemLocationAssignmentAsync(
                        itemLocationAssignmentView.Location.StorageDevice,
                        itemLocationAssignmentView,
                        null).Wait();
                }
            }
        }

        /// <summary>
        /// The helper changes the passed entity in place, so item.IsDeleted below reads the same
        /// object that was saved. Synchronization runs only when the base update reports success.
        /// </summary>
        public override bool Update(DailyUseItemLocationAssignment item, string id)
        {
            var result = base.Update(Update(item), id);

            if (result && !item.IsDeleted)
            {
                if (_storageDeviceRepository.Get().Any(x => x.Manufacturer == "MegaStore"))
                {
                    var itemLocationAssignmentView = GetEntitiesIncludedViews(null).Single(x => x.Id == id);
                    _trajectoryLocationAssignmentService.SynchronizeItemLocationAssignmentAsync(
                        itemLocationAssignmentView.Location.StorageDevice,
                        itemLocationAssignmentView,
                        null).Wait();
                }
            }

            return result;
        }

        /// <summary>
        /// Only the first location quantity row that references this assignment is removed. Any
        /// further rows are left in place.
        /// </summary>
        public override bool Delete(string id)
        {
            var locationQuantity = _locationQuantityRepository.Get()
                .Where(x => x.ItemLocationAssignmentId == id).FirstOrDefault();

            if (locationQuantity != null)
            {
                _locationQuantityRepository.Delete(locationQuantity.Id);
            }

            // An existing daily-use entity is soft-deleted through base.Update rather than the
            // override, so no trajectory synchronization runs on delete.
            var item = Repository.Get(id);
            if (item is object) 
            {
                item.IsDeleted = true;
                return base.Update(Update(item), id);
            }

            // When no daily-use row exists but a view with this Id does, the view is turned into a
            // new entity that is stored already marked deleted. Returns false when neither exists.
            var view = GetEntitiesViews(null).SingleOrDefault(x => x.Id == id);
            if (view is object)
            {
                var newItem = Transform(view);
                newItem.IsDeleted = true;
                AddOrUpdate(newItem);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets identity and defaults shared by every save path and returns the same instance it
        /// was given.
        /// </summary>
        private DailyUseItemLocationAssignment Update(DailyUseItemLocationAssignment entity)
        {
            // Without an Id, the linked assignment is matched on item, location and rule together.
            // SingleOrDefault throws if more than one linked record matches.
            var assignment = !String.IsNullOrEmpty(entity.Id)
                ? _itemLocationAssignmentRepository.Get(entity.Id)
                : _itemLocationAssignmentRepository.Get()
                    .SingleOrDefault(x => x.ItemId == entity.ItemId && x.LocationId == entity.LocationId &&
                                          x.Rule == entity.Rule);

            if (String.IsNullOrEmpty(entity.Id))
            {
                // For example, an entity with no Id whose item, location and rule match a linked
                // record takes that record's Id. With no match, it gets a new GUID string.
                entity.Id = assignment?.Id ?? Guid.NewGuid().ToString();
            }

            // Becomes 0 when there is no linked record.
            entity.LinkedEntityVersion = assignment?.Version ?? 0;

            // Requires ItemId to refer to an existing item, since the result of Get is
            // dereferenced directly. Serialized items are always stored with quantity 0.
            if (_itemRepository.Get(entity.ItemId).IsSerialized)
            {
                entity.Quantity = 0;
            }

            if (!entity.ChangeReason.HasValue)
            {
                entity.ChangeReason = ChangeReason.Other;
            }

            return entity;
        }


        /// <summary>
        /// Returns every stocked assignment at one location on the device, in the order set by the
        /// iterator service.
        /// </summary>
        public IQueryable<ItemLocationForWithdrawListView> GetLocationWithdrawList(string deviceId, string locationId)
        {
            return GetWithdrawListItems(deviceId, assignment => assignment.LocationId == locationId).AsQueryable();
        }

        /// <summary>
        /// Returns the first withdraw entry for a single assignment Id, or null when that
        /// assignment has no stock.
        /// </summary>
        public ItemLocationForWithdrawListView GetSettingWithdrawList(string deviceId, string assignmentId)
        {
            return GetWithdrawListItems(deviceId, assignment => assignment.Id == assignmentId).FirstOrDefault();
        }

        /// <summary>
        /// Returns every stocked assignment of one item on the device.
        /// </summary>
        public IQueryable<ItemLocationForWithdrawListView> GetItemWithdrawList(string deviceId, string itemId)
        {
            return GetWithdrawListItems(deviceId, assignment => assignment.ItemId == itemId).AsQueryable();
        }

        /// <summary>
        /// Filters on positive quantity and the caller's predicate while the data is still
        /// IQueryable. It then projects each view into a flat withdraw entry in memory, orders the
        /// entries and assigns group IDs.
        /// </summary>
        private IEnumerable<ItemLocationForWithdrawListView> GetWithdrawListItems(string deviceId,
            System.Linq.Expressions.Expression<Func<ItemLocationAssignmentView, bool>> predicate)
        {
            // The locale of the current thread principal picks the description translation. When
            // that culture has no entry, the "Default" culture entry is used.
            var locale = UserExtensions.GetLocale(System.Threading.Thread.CurrentPrincipal);

            var legacyCustomFields = _itemCustomFieldValueService.GetLegacyCustomFields();

            // Item barcodes grouped by item Id. A missing key gives an empty sequence, so
            // FirstOrDefault returns null instead of throwing.
            var itemBarCodes = _dailyUseCodeEntityRepository.Get()
                .Where(x => x.CodeType == CodeType.BarCode && x.EntityType == "Item")
                .ToLookup(x => x.EntityId, x => x.Code);
            // The filters run before AsEnumerable and the projection after it, so the projection's
            // null-conditional access and lookup use happen on loaded objects.
            var select = GetEntitiesIncludedViews(deviceId)
                .Where(x => x.Quantity > 0)
                .Where(predicate)
                .AsEnumerable()
                .Select((ItemLocationAssignmentView view, int index)
                   => new ItemLocationForWithdrawListView
                   {
                       ItemId = view.ItemId,
                       ItemName = view.Item.Name,
                       ItemExternalId = view.Item.ExternalId,
                       ItemType = view.Item.Type,
                       PackageQuantity = view.Item.PackageQuantity ?? 1,
                       OwnCategory = view.Item.Category?.Name,
                       CustomFieldValues = view.Item.CustomFieldValues.ToSFIViews(legacyCustomFields, view.Item.CustomField1, view.Item.CustomField2, view.Item.CustomField3),
                       Vendor = view.Item.VendorItem?.VendorName,
                       Manufacturer = view.Item.ManufacturerItem?.ManufacturerName,
                       OrderCode = view.Item.VendorItem?.OrderCode,
                       ServiceCode = view.Item.HasServiceCalibration ? view.Item.ServiceCalibration.Code : null,
                       BarCode = view.Item.VendorItem?.BarCode ?? itemBarCodes[view.ItemId].FirstOrDefault(),

                       LocationId = view.LocationId,
                       LocationName = view.Location.DisplayName,
                       LocationPosition = new Dimension { X = view.Location.X, Y = view.Location.Y, Z = view.Location.Z },
                       LocationDimension = new Dimension { X = view.Location.Dimension?.X, Y = view.Location.Dimension?.Y, Z = view.Location.Dimension?.Z },
                       LocationRule = view.Rule,

                       StorageDeviceName = view.Location.StorageDevice.Name,
                       StorageDeviceId = view.Location.StorageDevice.Id,
                       StorageModuleName = view.Location.StorageModule?.Name,
                       IsOpenStorageDevice = view.Location.StorageDevice.DeviceType == DeviceType.OpenStorageDevice ||
                                             view.Location.StorageDevice.DeviceType == DeviceType.Coil,
                       IsCoilStorageDevice = view.Location.StorageDevice.DeviceType == DeviceType.Coil,
                       IsControlledStorageModule = view.Location.StorageModule?.IsControlled ?? false,

                       StorageDeviceManufacturer = view.Location.StorageDevice.Manufacturer,
                       StorageModuleOrder = view.Location.StorageModule?.Order ?? 1,

                       Quantity = view.Quantity,
                       SerialNumbers = view.SerialNumbers?.ToArray(),
                       IsSerialized = view.Item.IsSerialized,
                       IsAssembly = view.Item.IsAssembly,
                       Description = view.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == locale)?.TranslationEntry.Translation ?? view.Item.Translations?.FirstOrDefault(t => t.TranslationEntry.CultureCode == "Default")?.TranslationEntry.Translation,
                       Capabilities = (long)view.Location.StorageDevice.Capabilities,

                       HasLotNumbersTracking = view.Item.HasLotNumbersTracking,
                       LotNumber = view.LotNumber
                   })
                .ToArray();
            // Ordering is left to the iterator service, and its result is materialized again as a
            // new array.
            select = _locationIteratorService.OrderLocations(select).ToArray();

            // The ordered array is returned as is after this call, so any group IDs it calculates
            // have to be set on those elements.
            _locationIteratorService.CalculateGroupIDs(select);

            return select;
        }

        /// <summary>
        /// Builds a new assignment at the target location. Item, rule, max quantity, change reason
        /// and inventory and restock dates come from the source. Quantity and lot number come from
        /// the arguments.
        /// </summary>
        public void MoveAssignments(string deviceId, ItemLocationAssignmentView fromAssignment, string toLocationId, int quantity, string lotNumber, IEnumerable<string> serialNumbers)
        {
            var newItemAssignment = new DailyUseItemLocationAssignment
            {
                ItemId = fromAssignment.ItemId,
                ChangeReason = fromAssignment.ChangeReason,
                LastInventory = fromAssignment.LastInventory,
                LastRestock = fromAssignment.LastRestock,
                LocationId = toLocationId,
                MaxQuantity = fromAssignment.MaxQuantity,
                Quantity = quantity,
                Rule = fromAssignment.Rule,
                LotNumber = lotNumber
            };
            AddOrUpdate(newItemAssignment);

            // Each serialized instance of the item on the device whose serial number is listed is
            // moved to the new location. Serial numbers with no matching instance are ignored.
            if (serialNumbers != null && serialNumbers.Count() > 0)
            {
                var instances = _serializedItemInstanceService
                    .GetEntitiesViews(deviceId, new[] { newItemAssignment.ItemId })
                    .Where(x => serialNumbers.Contains(x.SerialNumber)).ToArray();

                foreach (var instance in instances)
                {
                    instance.StockLocationId = newItemAssignment.LocationId;
                    _serializedItemInstanceService.AddOrUpdate(instance);
                }
            }

            // The whole source assignment is then deleted, whatever quantity was moved. Its first
            // location quantity row is removed as well.
            Delete(fromAssignment.Id);
        }
    }
}
