/*
 * Keeps daily-use item/device assignment records in step with the matching satellite item/device
 * assignments, and serves a merged view of the two. Add, Update and Delete all run the entity
 * through the private Update helper first. That helper copies the satellite assignment's id,
 * version, consignment flag and direct-to-satellite flag onto the daily-use record, so both
 * records for one item/device pair share an id. Deletion is a soft delete through IsDeleted, and
 * Add revives a soft-deleted row instead of inserting a second one. GetView groups both sources by
 * that shared id and picks one current row per id.
 */
using System;
using System.Linq;
using System.Data.Entity;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using DailyUseEntity = Eldatix.TorvaNia.Stock.DailyUse.DailyUseItemDeviceAssignment;
using Eldatix.TorvaNia.Infrastructure.Data;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseItemDeviceAssignmentService : StockEntityService<DailyUseEntity>, IDailyUseItemDeviceAssignmentService
    {
        /// <summary>
        /// The base class holds the repository passed to the constructor, which is always an
        /// IDailyUseItemDeviceAssignmentRepository, so this cast holds.
        /// </summary>
        private IDailyUseItemDeviceAssignmentRepository _repository => (IDailyUseItemDeviceAssignmentRepository)this.Repository;

        private readonly IItemRepository _itemRepository;
        private readonly IItemCategoryRepository _itemCategoryRepository;
        private readonly IServiceCalibrationRepository _serviceCalibrationRepository;
        private readonly IItemTranslationRepository _itemTranslationRepository;
        private readonly IItemDeviceAssignmentRepository _itemDeviceAssignmentRepository;
        private readonly IVendorSettingsRepository _vendorSettingsRepository;
        private readonly IDailyUseItemLocationAssignmentService _dailyUseItemLocationAssignmentService;
        private readonly IDailyUseItemCustomFieldValueService _itemCustomFieldValueService;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDailyUseCodeEntityRepository _dailyUseCodeEntityRepository;
        private readonly ObjectCopier _copier;
        private readonly ISettingsViewRepository _settings;

        public DailyUseItemDeviceAssignmentService(IDailyUseItemDeviceAssignmentRepository repository, IItemRepository itemRepository, IItemCategoryRepository itemCategoryRepository, IServiceCalibrationRepository serviceCalibrationRepository, IItemTranslationRepository itemTranslationRepository, IItemDeviceAssignmentRepository itemDeviceAssignmentRepository, IVendorSettingsRepository vendorSettingsRepository, IDailyUseItemLocationAssignmentService dailyUseItemLocationAssignmentService, IDailyUseItemCustomFieldValueService itemCustomFieldValueService, IDeviceRepository deviceRepository, IDailyUseCodeEntityRepository dailyUseCodeEntityRepository, ISettingsViewRepository settings, ObjectCopier copier)
            : base(repository, copier: copier)
        {
            _itemRepository = itemRepository;
            _itemCategoryRepository = itemCategoryRepository;
            _serviceCalibrationRepository = serviceCalibrationRepository;
            _itemTranslationRepository = itemTranslationRepository;
            _itemDeviceAssignmentRepository = itemDeviceAssignmentRepository;
            _vendorSettingsRepository = vendorSettingsRepository;
            _dailyUseItemLocationAssignmentService = dailyUseItemLocationAssignmentService;
            _itemCustomFieldValueService = itemCustomFieldValueService;
            _deviceRepository = deviceRepository;
            _dailyUseCodeEntityRepository = dailyUseCodeEntityRepository;
            _settings = settings;
            _copier = copier;
        }

        /// <summary>
        /// Enrichment runs before the lookup so that the existence check uses the satellite
        /// assignment's id when the incoming item had none.
        /// </summary>
        public override void Add(DailyUseEntity item)
        {
            var updatedItem = this.Update(item);
            var existingItem = this.Repository.Get(updatedItem.Id);

            if (existingItem == null)
            {
                base.Add(updatedItem);
                return;
            }
            
            // A soft-deleted row is restored first, so the update that follows writes onto a live
            // record and does not leave it hidden by IsDeleted.
            if (existingItem.IsDeleted)
            {
                _repository.Undelete(existingItem.Id);
            }

            updatedItem.Version = null;
            base.Update(updatedItem, updatedItem.Id);
        }

        /// <summary>
        /// The record is enriched from the satellite assignment, but the id argument, not item.Id,
        /// decides which record base.Update targets.
        /// </summary>
        public override bool Update(DailyUseEntity item, string id)
        {
            return base.Update(Update(item), id);
        }

        /// <summary>
        /// Finds the satellite assignment for the same ItemId and DeviceId. SingleOrDefault throws
        /// if more than one exists. The passed instance itself is changed and returned.
        /// </summary>
        private DailyUseEntity Update(DailyUseEntity item)
        {
            var itemRepo = _itemDeviceAssignmentRepository
                .Get()
                .SingleOrDefault(assignment => assignment.ItemId == item.ItemId && assignment.DeviceId == item.DeviceId);

            if (string.IsNullOrEmpty(item.Id))
            {
                // For example, a new record for item A on device D with no id takes the satellite
                // assignment's id "X" when one exists, so GetView later groups the two together.
                // Otherwise it gets a fresh GUID. An id that is already set is kept even if it
                // differs from the satellite id.
                item.Id = itemRepo?.Id ?? Guid.NewGuid().ToString();
            }

            // With no satellite match, the linked version becomes 0 and both flags become false,
            // whatever the caller sent.
            item.LinkedEntityVersion = itemRepo?.Version ?? 0;
            item.IsConsignment = itemRepo?.IsConsignment ?? false;
            item.OrderDirectlyToSatellite = itemRepo?.OrderDirectlyToSatellite ?? false;

            return item;
        }


        public override bool Delete(string id)
        {
            // An existing daily-use row is flagged deleted and saved through the enriching Update,
            // so its linked version and flags are refreshed at the same time.
            var item = _repository.Get(id);

            if (item != null)
            {
                item.IsDeleted = true;
                return base.Update(this.Update(item), id);
            }

            // When no daily-use row has this id, the id is searched in GetEntitiesViews(null). A
            // match is turned into an entity, flagged deleted and stored with AddOrUpdate, so a
            // deletion is recorded even without a prior daily-use row.
            var view = this.GetEntitiesViews(null)
                .SingleOrDefault(x => x.Id == id);

            if (view != null)
            {
                var updatedItem = this.Transform(view);
                updatedItem.IsDeleted = true;
                this.AddOrUpdate(updatedItem);
                return true;
            }

            // False only when the id is found neither as a daily-use row nor among the entity
            // views.
            return false;
        }

        public ItemDeviceAssignmentView GetView(string deviceId, string itemId)
        {
            // A null deviceId or itemId leaves that filter off. The final SingleOrDefault throws
            // if more than one non-deleted assignment remains, so a broad filter can fail.
            var repository = _repository.Get().AsNoTracking();

            if(deviceId != null)
            {
                repository = repository.Where(x => x.DeviceId == deviceId);
            }

            if(itemId != null)
            {
                repository = repository.Where(x => x.ItemId == itemId);
            }

            // Type 1 marks daily-use rows. Their OrderVersion is the satellite version copied in
            // when the row was last enriched.
            var repoData = repository.ToArray()
                .Select(assignment => new
                {
                    assignment.Id,
                    assignment.Version,
                    assignment.ItemId,
                    assignment.DeviceId,
                    assignment.MaxQuantity,
                    assignment.MinQuantity,
                    assignment.OrderPoint,
                    assignment.IsConsignment,
                    assignment.ServiceAddonInformation,
                    assignment.IsDeleted,
                    assignment.PendingSynchronization,
                    OrderVersion = assignment.LinkedEntityVersion,
                    Type = 1
                })
                .ToArray();

            var satellitesAssignmentsQueryable = _itemDeviceAssignmentRepository.Get().AsNoTracking();

            if (deviceId != null)
            {
                satellitesAssignmentsQueryable = satellitesAssignmentsQueryable.Where(x => x.DeviceId == deviceId);
            }

            if (itemId != null)
            {
                satellitesAssignmentsQueryable = satellitesAssignmentsQueryable.Where(x => x.ItemId == itemId);
            }

            // Type 0 marks satellite rows. They are never pending, and their own Version serves as
            // OrderVersion.
            var satellitesAssignmentsData = satellitesAssignmentsQueryable.ToArray()
                .Select(assignment => new
                {
                    assignment.Id,
                    assignment.Version,
                    assignment.ItemId,
                    assignment.DeviceId,
                    assignment.MaxQuantity,
                    assignment.MinQuantity,
                    assignment.OrderPoint,
                    assignment.IsConsignment,
                    assignment.ServiceAddonInformation,
                    assignment.IsDeleted,
                    PendingSynchronization = false,
                    OrderVersion = assignment.Version,
                    Type = 0
                })
                .ToArray();

            // Within each id, a pending row wins first, then the higher OrderVersion, then the
            // daily-use row on a tie. For example, a non-pending daily-use row with OrderVersion 5
            // loses to a satellite row at 6 but wins against one at 5. EditVersion is the
            // daily-use row's Version when one exists, otherwise the first row's. Ids whose chosen
            // row is deleted are dropped.
            ItemDeviceAssignmentView assignmentView = repoData.Concat(satellitesAssignmentsData)
                .GroupBy(item => item.Id)
                .Select(group => new
                {
                    Current = group.OrderByDescending(item => item.PendingSynchronization)
                        .ThenByDescending(item => item.OrderVersion)
                        .ThenByDescending(item => item.Type)
                        .FirstOrDefault(),
                    EditVersion = (group.FirstOrDefault(item => item.Type == 1) ?? group.FirstOrDefault()).Version
                })
                .Where(instance => !instance.Current.IsDeleted)
                .Select(assignment => new ItemDeviceAssignmentView
                {
                    Id = assignment.Current.Id,
                    Version = assignment.EditVersion,
                    MinQuantity = assignment.Current.MinQuantity,
                    MaxQuantity = assignment.Current.MaxQuantity,
                    OrderPoint = assignment.Current.OrderPoint,
                    IsConsignment = assignment.Current.IsConsignment,
                    ServiceAddonInformation = assignment.Current.ServiceAddonInformation,
                    ItemId = assignment.Current.ItemId,
                    DeviceId = assignment.Current.DeviceId,
            })
                .SingleOrDefault();

            // Null when no matching, non-deleted assignment exists.
            return assignmentView;
        }
    }
}
