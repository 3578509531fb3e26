/*
 * Manages item-to-storage-location assignments and builds flat read views of them. Add paths fill
 * in ids and update paths copy the stored lot number over the incoming one before the base class
 * stores the entity. The daily-use override matches an incoming record to a stored assignment by
 * id, or else by item, location and rule. The view methods run one query for the assignments with
 * their item, location, device and stock data, and a second query for the custom field values of
 * the items found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Stock.Administration;
using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Services.Administration;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services
{
    public partial class ItemLocationAssignmentService : AdministrationStockEntityService<ItemLocationAssignment, Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemLocationAssignment>,
        IAdministrationItemLocationAssignmentService
    {
        /// <summary>
        /// The constructor passes an IItemLocationAssignmentRepository to the base class, so this
        /// cast of the base Repository holds and gives access to Find.
        /// </summary>
        protected IItemLocationAssignmentRepository AssignmentRepository => (IItemLocationAssignmentRepository)Repository;
        private readonly IItemCustomFieldValueRepository _customFieldValueRepository;

        public ItemLocationAssignmentService(IItemLocationAssignmentRepository repository,
            IItemCustomFieldValueRepository customFieldValueRepository,
            ObjectCopier copier) : base(repository, copier)
        {
            _customFieldValueRepository = customFieldValueRepository;
        }

        public override void Add(ItemLocationAssignment item)
        {
            OnAddMany(new [] { item });
            base.Add(item);
        }

        public override void AddMany(IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            OnAddMany(entities);
            base.AddMany(entities);
        }

        /// <summary>
        /// Gives an empty id a new GUID and replaces every #ID# marker in an id with one GUID; any
        /// other id is kept as sent.
        /// </summary>
        private void OnAddMany(IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            void Add(ItemLocationAssignment item)
            {
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = Guid.NewGuid().ToString();
                    return;
                }

                if (item.Id.Contains("#ID#"))
                {
                    item.Id = item.Id.Replace("#ID#", Guid.NewGuid().ToString());
                }
            }

            if (entities == null || !entities.Any()) return;

            foreach (var d in entities) Add(d);
        }

        public override void UpdateMany(IReadOnlyCollection<ItemLocationAssignment> entities)
        {
            OnUpdateMany(entities, base.UpdateMany);
        }

        /// <summary>
        /// The base Update is run inside the callback, so the prepare step runs first; the lambda
        /// captures its return value in result, which stays false if it is not run.
        /// </summary>
        public override bool Update(ItemLocationAssignment item, string id)
        {
            var result = false;
            OnUpdateMany(new [] { item }, _ => result = base.Update(item, id));
            return result;
        }

        /// <summary>
        /// The lot number always comes from the stored row, so a lot number sent in an update is
        /// discarded and cannot be changed through these methods. Each entity is looked up one by
        /// one before the update action runs.
        /// </summary>
        private void OnUpdateMany(IReadOnlyCollection<ItemLocationAssignment> entities, Action<IReadOnlyCollection<ItemLocationAssignment>> updateAction)
        {
            void BeforeUpdate(ItemLocationAssignment item)
            {
                var storedItem = AssignmentRepository.Find(item.Id);
                item.LotNumber = storedItem.LotNumber;
            }
            // A null or empty batch skips the preparation but still calls the update action, so
            // the base behaviour for empty input is kept.
            if (entities == null || !entities.Any()) 
            {
                updateAction(entities);
                return;
             } 

            foreach (var d in entities)
                BeforeUpdate(d);
            updateAction(entities);
        }

        public override ItemLocationAssignment GetExistingFromDailyUseEntity(Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemLocationAssignment dailyUseEntity)
        {
            var existingEntity = Repository.Get(dailyUseEntity.Id);
            if (existingEntity == null)
            {
                // When the id is unknown, the item, location and rule together identify the
                // assignment; SingleOrDefault throws if more than one matches.
                existingEntity = Repository.Get().SingleOrDefault(a =>
                    a.ItemId == dailyUseEntity.ItemId && a.LocationId == dailyUseEntity.LocationId &&
                    a.Rule == dailyUseEntity.Rule);
            }

            return existingEntity;
        }

        public IQueryable<ItemLocationAssignmentForItemView> GetItemLocationAssignmentsForItemView(string itemId)
        {
            return GetItemLocationAssignmentsView(itemId, null);
        }

        public IQueryable<ItemLocationAssignmentForItemView> GetItemLocationAssignmentForIdView(string stockLocationId)
        {
            return GetItemLocationAssignmentsView(null, stockLocationId);
        }

        /// <summary>
        /// The assignments of one item or of one stock location (a null argument filters nothing),
        /// each with its item, location, device and stock, and the item's custom field values. The
        /// device counts as locked while inactive or commissioning, as in the stock location list.
        /// </summary>
        private IQueryable<ItemLocationAssignmentForItemView> GetItemLocationAssignmentsView(string itemId, string stockLocationId)
        {
            var assignments = Repository.Get();
            if (itemId != null)
            {
                assignments = assignments.Where(a => a.ItemId == itemId);
            }

            if (stockLocationId != null)
            {
                assignments = assignments.Where(a => a.LocationId == stockLocationId);
            }

            // The projection is materialised here, so both filters and all navigation reads run in
            // one query. IsStorageDeviceEditable is true only for an inactive storage device.
            // IsSingleQuantityOnLocation tests one capability bit, so a device whose Capabilities
            // include that flag along with others still gives true.
            var views = (from a in assignments
                         let status = a.Location.StorageDevice.Device.DeviceInformation.Status
                         select new ItemLocationAssignmentForItemView
                         {
                             Id = a.Id,
                             ItemId = a.ItemId,
                             ItemExternalId = a.Item.ExternalId,
                             ItemName = a.Item.Name,
                             ItemType = a.Item.Type,
                             StockName = a.Location.StorageDevice.Device.Stock.Name,
                             DeviceId = a.Location.StorageDevice.DeviceId,
                             DeviceName = a.Location.StorageDevice.Device.Name,
                             LocationId = a.LocationId,
                             LocationName = a.Location.Name,
                             PackageQuantity = a.Item.PackageQuantity,
                             Quantity = a.Quantity,
                             MaxQuantity = a.MaxQuantity,
                             Rule = a.Rule,
                             CategoryId = a.Item.CategoryId,
                             VendorId = a.Item.VendorItem.VendorId,
                             ManufacturerId = a.Item.ManufacturerItem.ManufacturerId,
                             IsDeviceLocked = status == DeviceStatus.Inactive || status == DeviceStatus.Commissioning,
                             IsStorageDeviceEditable = a.Location.StorageDevice.Status == StorageDeviceStatus.Inactive,
                             IsSingleQuantityOnLocation = (a.Location.StorageDevice.Capabilities & StorageDeviceCapability.SingleQuantityOnLocation) == StorageDeviceCapability.SingleQuantityOnLocation
                         }).ToArray();

            // Custom field values for all items in the result are loaded in one query and grouped
            // by item id. This avoids one query per row when several rows share an item.
            var itemIds = views.Select(v => v.ItemId).Distinct().ToArray();
            var customFieldValues = _customFieldValueRepository.Get()
                .Where(v => itemIds.Contains(v.ItemId))
                .Select(v => new { v.ItemId, v.CustomFieldId, v.Value })
                .ToArray()
                .ToLookup(v => v.ItemId, v => new CustomFieldValueView { CustomFieldId = v.CustomFieldId, Value = v.Value });
            foreach (var view in views)
            {
                // An item with no custom field values gets an empty list, because the lookup
                // returns an empty sequence for a missing key.
                view.CustomFieldValues = customFieldValues[view.ItemId].ToList();
            }

            // The views are already in memory, so any further query on this IQueryable runs in
            // memory and not in the database.
            return views.AsQueryable();
        }
    }
}
