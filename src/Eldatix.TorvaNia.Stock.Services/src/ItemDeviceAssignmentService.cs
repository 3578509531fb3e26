/*
 * Prepares item-to-device assignments on their way into the administration store and keeps their
 * related records consistent. Add paths fill in or complete ids, update paths keep the stored
 * safety stock when none is sent, and delete paths first remove the item's location assignments in
 * the same device. Every single-entity override routes through the same batch helper as its Many
 * counterpart, so both paths apply the same rules before the base class runs. The daily-use
 * overrides decide which stored assignment an incoming daily-use record matches and whether it may
 * overwrite it.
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
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;
using Eldatix.TorvaNia.Stock.Services.Administration;

namespace Eldatix.TorvaNia.Stock.Services

{
    /// <summary>
    /// Wraps the base entity service so each write runs its preparation step first and only then
    /// calls the base implementation.
    /// </summary>
    public class ItemDeviceAssignmentService :
        AdministrationStockEntityService<ItemDeviceAssignment, Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemDeviceAssignment>,
        IAdministrationItemDeviceAssignmentService
    {
        private readonly IItemLocationAssignmentService _itemLocationAssignmentService;
        /// <summary>
        /// Holds the same repository passed to the base class, kept under its administration type
        /// so Undelete can be called on it.
        /// </summary>
        private readonly IAdministrationItemDeviceAssignmentRepository _repository;

        public ItemDeviceAssignmentService(
            IAdministrationItemDeviceAssignmentRepository repository,
            IItemLocationAssignmentService itemLocationAssignmentService,
            ObjectCopier copier) : base(repository, copier)
        {
            _itemLocationAssignmentService = itemLocationAssignmentService;
            _repository = repository;
        }

        public override void Add(ItemDeviceAssignment item)
        {
            OnAddMany(new[] {item});
            base.Add(item);
        }

        public override void AddMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
        {
            OnAddMany(entities);
            base.AddMany(entities);
        }

        /// <summary>
        /// Runs before storing, so the generated ids are the ones persisted. An empty id gets a new
        /// GUID; an id holding the #ID# marker has every marker replaced by one GUID, so "dev-#ID#"
        /// becomes "dev-" plus a GUID. Any other id is left as sent. A null or empty batch does
        /// nothing.
        /// </summary>
        private void OnAddMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
        {
            void Add(ItemDeviceAssignment item)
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

        public override bool Update(ItemDeviceAssignment item, string id)
        {
            OnUpdateMany(new[] {item});

            return base.Update(item, id);
        }

        public override void UpdateMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
        {
            OnUpdateMany(entities);
            base.UpdateMany(entities);
        }

        /// <summary>
        /// A null SafetyStock in an update is read as "not sent" and is filled from the stored row.
        /// For example, with stored SafetyStock 5 and an incoming null, the entity goes on with 5.
        /// Ids with no stored row keep null, and entities that carry a value are not touched.
        /// </summary>
        private void OnUpdateMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
        {
            if (entities == null || !entities.Any()) return;

            var idsWithEmptyStock = new HashSet<string>(entities.Where(x => x.SafetyStock == null).Select(x => x.Id));

            var existingSafetyStockByIds = Repository.Get()
                .Filter(idsWithEmptyStock, x => idsWithEmptyStock.Contains(x.Id), x => new { x.Id, x.SafetyStock }, x => idsWithEmptyStock.Contains(x.Id))
                .ToDictionary(x => x.Id, x => x.SafetyStock);

            foreach (var item in entities)
            {
                if (item.SafetyStock == null)
                    item.SafetyStock = existingSafetyStockByIds.TryGetValue(item.Id, out var safetyStock)
                        ? safetyStock : item.SafetyStock;
            }
        }

        /// <summary>
        /// Loads the stored assignment first so its DeviceId and ItemId are known for the linked
        /// cleanup, and returns false without deleting anything when the id is unknown.
        /// </summary>
        public override bool Delete(string id)
        {
            var assignmentToDelete = Repository.Get(id);
            if (assignmentToDelete == null) return false;
            OnDeleteMany(new[] {assignmentToDelete});
            return base.Delete(assignmentToDelete);
        }

        public override void DeleteMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
        {
            OnDeleteMany(entities);
            base.DeleteMany(entities);
        }

        private void OnDeleteMany(IReadOnlyCollection<ItemDeviceAssignment> entities)
        {
            if (entities == null || !entities.Any()) return;
            // Device id and item id are joined into one string so they can be matched within a
            // single query. The lookup below is then keyed by the (DeviceId, ItemId) pair, so each
            // entity gets back only its own location assignments.
            var ids = new HashSet<string>(entities.Select(x => x.DeviceId + x.ItemId));

            var locationAssignmentCache = _itemLocationAssignmentService.Get()
                .Filter(ids, x => ids.Contains(x.Location.StorageDevice.DeviceId + x.ItemId), x => new { Entity = x, x.Location.StorageDevice.DeviceId }, x => ids.Contains(x.DeviceId + x.Entity.ItemId))
                .ToLookup(x => (x.DeviceId, x.Entity.ItemId), x => x.Entity);

            void DeleteLinked(ItemDeviceAssignment entity)
            {
                // A lookup returns an empty sequence for a missing key, so an assignment with no
                // location assignments deletes nothing.
                var locationAssignments = locationAssignmentCache[(entity.DeviceId, entity.ItemId)];

                if (locationAssignments != null && locationAssignments.Any())
                {
                    foreach (var locationAssignment in locationAssignments)
                    {
                        _itemLocationAssignmentService.Delete(locationAssignment);
                    }
                }
            }

            foreach (var entity in entities) DeleteLinked(entity);
        }

        public bool Undelete(ItemDeviceAssignment deviceAssignment)
        {
            return _repository.Undelete(deviceAssignment);
        }

        public override bool ShouldUpdateExistingFromDailyUseEntity(ItemDeviceAssignment existing,
            Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemDeviceAssignment dailyUseEntity)
        {
            // A version of null or 0 means the daily-use record is not tied to a version, so it
            // always wins. Otherwise it wins only when it is at least the stored version, with a
            // null stored version counted as 0. For example, 5 against 3 gives true, and 2 against
            // 3 gives false.
            if (dailyUseEntity.LinkedEntityVersion != null && dailyUseEntity.LinkedEntityVersion != 0)
            {
                return dailyUseEntity.LinkedEntityVersion.GetValueOrDefault() >= existing.Version.GetValueOrDefault();
            }
            return true;
        }

        public override ItemDeviceAssignment GetExistingFromDailyUseEntity(Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemDeviceAssignment dailyUseEntity)
        {
            var existingEntity = Repository.Get(dailyUseEntity.Id);
            if (existingEntity == null)
            {
                // Falls back to the item and device pair when the id is unknown. SingleOrDefault
                // throws if more than one stored assignment has that pair.
                existingEntity = Repository.Get().SingleOrDefault(a =>
                    a.ItemId == dailyUseEntity.ItemId && a.DeviceId == dailyUseEntity.DeviceId);
            }

            return existingEntity;
        }
    }
}
