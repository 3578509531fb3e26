/*
 * Stores daily-use serialized item instances and converts them to and from
 * `SerializedItemInstanceView`. Every add or update first passes the entity through the private
 * `Update` enrichment. That step matches an existing serialized item instance by serial number and
 * item id, fills in a missing Id, copies that instance's version into `LinkedEntityVersion` and
 * defaults a missing status. `Add` then inserts the entity when the repository has no record with
 * its Id, and otherwise updates that record in place. The count queries all delegate to a
 * three-argument `GetSerializedInstancesCounts` overload.
 */
using System;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.DailyUse;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.DailyUse;
using Eldatix.TorvaNia.Stock.Lookups;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public partial class DailyUseSerializedItemInstanceService : StockEntityService<DailyUseSerializedItemInstance>,
        IDailyUseSerializedItemInstanceService
    {
        private readonly IItemRepository _itemRepository;
        private readonly ISerializedItemInstanceRepository _serializedItemInstanceRepository;
        private readonly IDeviceRepository _deviceRepository;
        private readonly ObjectCopier _copier;
        private readonly IDailyUseStockLocationService _dailyUseStockLocationService;

        /// <summary>
        /// The repository and copier go to the base service, and the copier is also kept for the
        /// `Transform` methods.
        /// </summary>
        public DailyUseSerializedItemInstanceService(IDailyUseSerializedItemInstanceRepository repository,
            IItemRepository itemRepository,
            IDailyUseStockLocationService dailyUseStockLocationService,
            ISerializedItemInstanceRepository serializedItemInstanceRepository,
            IDeviceRepository deviceRepository,
            ObjectCopier copier)
            : base(repository, copier)
        {
            _itemRepository = itemRepository;
            _dailyUseStockLocationService = dailyUseStockLocationService;
            _serializedItemInstanceRepository = serializedItemInstanceRepository;
            _deviceRepository = deviceRepository;
            _copier = copier;
        }



        public override void Add(DailyUseSerializedItemInstance item)
        {
            // Enrichment runs before the existence check because it may assign the Id that the
            // lookup uses.
            var enrichedItem = Update(item);
            if (Repository.Get(enrichedItem.Id) == null)
            {
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = Guid.NewGuid().ToString();
                }                
                base.Add(enrichedItem);
            }
            else
            {
                // The version carried by the incoming object is cleared before it overwrites the
                // stored record with the same Id.
                enrichedItem.Version = null;
                base.Update(enrichedItem, enrichedItem.Id);
            }
        }

        public override bool Update(DailyUseSerializedItemInstance item, string id)
        {
            // The entity is enriched here too, so updates made through this path also get the
            // linked version and status defaults.
            return base.Update(Update(item), id);
        }

        public SerializedItemInstanceView AddOrUpdate(SerializedItemInstanceView view)

        {
            // The view is copied into a new entity, stored through `Add`, and copied back, so the
            // caller receives the Id and linked version set during enrichment.
            var entity = Transform(view);
            entity = AddOrUpdate(entity);
            return Transform(entity);
        }

        public DailyUseSerializedItemInstance AddOrUpdate(DailyUseSerializedItemInstance entity)
        {
            Add(entity);
            return entity;
        }

        private DailyUseSerializedItemInstance Update(DailyUseSerializedItemInstance view)
        {
            // `SingleOrDefault` throws if more than one instance shares both the serial number and
            // the item id. It returns null when none does.
            var serializedItemInstance = _serializedItemInstanceRepository.Get().SingleOrDefault(instance => instance.SerialNumber == view.SerialNumber && instance.ItemId == view.ItemId);
            if(string.IsNullOrEmpty(view.Id))
                view.Id = serializedItemInstance?.Id ?? Guid.NewGuid().ToString();

            // This is 0 when no matching serialized item instance exists.
            view.LinkedEntityVersion = serializedItemInstance?.Version ?? 0;
            var item = _itemRepository.Get(view.ItemId);

            // A null status becomes the enum's default value (its zero member).
            view.InstanceStatus = view.InstanceStatus ?? default(SerializedInstanceStatus);
            return view;
        }

        

        public DailyUseSerializedItemInstance Transform(SerializedItemInstanceView view)
        {
            var item = new DailyUseSerializedItemInstance();

            // The copier fills the new entity from the view's properties.
            _copier.CopyProperties(view, item);

            item.StockLocationId = view.StockLocationId;

            return item;
        }

        public SerializedItemInstanceView Transform(DailyUseSerializedItemInstance assignment)
        {
            var view = new SerializedItemInstanceView();
            _copier.CopyProperties(assignment, view);

            return view;
        }

        /// <summary>
        /// The four count overloads differ only in their arguments: `itemIds` is passed as given or
        /// as null, and the third argument is null or false. The "NotLockedForService" variants
        /// pass false.
        /// </summary>
        public IQueryable<SerializedItemCount> GetSerializedInstancesCounts(string deviceId)
        {
            return GetSerializedInstancesCounts(deviceId, null, null);
        }

        public IQueryable<SerializedItemCount> GetSerializedInstancesNotLockedForServiceCounts(string deviceId)
        {
            return GetSerializedInstancesCounts(deviceId, null, false);
        }

        public IQueryable<SerializedItemCount> GetSerializedInstancesCounts(string deviceId, string[] itemIds)
        {
            return GetSerializedInstancesCounts(deviceId, itemIds, null);
        }

        public IQueryable<SerializedItemCount> GetSerializedInstancesNotLockedForServiceCounts(string deviceId, string[] itemIds)
        {
            return GetSerializedInstancesCounts(deviceId, itemIds, false);
        }
    }
}
