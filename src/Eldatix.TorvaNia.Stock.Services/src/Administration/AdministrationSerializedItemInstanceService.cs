/*
 * Administration service for serialized item instances, built on the base instance service. It
 * adds filtered and flattened queries, a bulk status update and lot-change events. The queries
 * start from the inherited Get() and stay IQueryable until they are enumerated. When an instance's
 * lot changes, the item's location assignment is looked up and then withdrawal and placement
 * events are sent.
 */
namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Eldatix.TorvaNia.Events.Contracts;
    using Eldatix.TorvaNia.Events.Contracts.DailyUse;
    using Eldatix.TorvaNia.Events.Contracts.Services;
    using Eldatix.TorvaNia.Infrastructure.Data;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Services;
    using Eldatix.TorvaNia.Stock.Contracts.Administration.Views;
    using Eldatix.TorvaNia.Stock.Contracts.Services;
    using Eldatix.TorvaNia.Stock.DailyUse;
    using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
    using Eldatix.TorvaNia.Stock.Lookups;

    public class AdministrationSerializedItemInstanceService : SerializedItemInstanceService, IAdministrationSerializedItemInstanceService
    {
        /// <summary>
        /// Used only by GetAssignment to find the item's assignment at the instance's location.
        /// </summary>
        private readonly IItemLocationAssignmentService _locationAssignmentService;
        private readonly IEventSendingService _eventSendingService;

        public AdministrationSerializedItemInstanceService(ISerializedItemInstanceRepository repository,
            IPickEventService pickEventService,
            IUsageCostEventService usageCostEventService,
            ISerializedItemDocumentService serializedItemDocumentService,
            IItemLocationAssignmentService locationAssignmentService,
            IEventSendingService eventSendingService,
            ISerializedItemInstanceCustomFieldValueRepository customFieldValueRepository,
            ObjectCopier copier)
            : base(repository, pickEventService, usageCostEventService, serializedItemDocumentService, customFieldValueRepository, copier)
        {
            _locationAssignmentService = locationAssignmentService;
            _eventSendingService = eventSendingService;
        }

        /// <summary>
        /// Removes instances whose status is Picked, Lost or Recalled.
        /// </summary>
        public IQueryable<SerializedItemInstance> GetValidSerializedItemInstances()
        {
            return this.Get().Where(x =>
                    x.InstanceStatus != (SerializedInstanceStatus?)SerializedInstanceStatus.Picked
                    && x.InstanceStatus != (SerializedInstanceStatus?)SerializedInstanceStatus.Lost
                    && x.InstanceStatus != (SerializedInstanceStatus?)SerializedInstanceStatus.Recalled
                );
        }

        /// <summary>
        /// Flattens each instance and its location chain into one row for list display.
        /// </summary>
        public IQueryable<SerializedItemInstanceListView> GetListView()
        {
            return Get().Select(i => new SerializedItemInstanceListView
            {
                Id = i.Id,
                ItemId = i.ItemId,
                Version = i.Version,
                SerialNumber = i.SerialNumber,
                LastService = i.LastService,
                InstanceStatus = i.InstanceStatus,
                StockLocationId = i.StockLocationId,
                StockLocationName = i.Location != null ? (i.Location.StorageDevice != null ? i.Location.StorageDevice.Name : "") + (i.Location.StorageModule != null ? "-" + i.Location.StorageModule.Name : "") + "-" + i.Location.Name : null,
                DeviceId = i.Location != null ? i.Location.StorageDevice.DeviceId : null,
                DeviceName = i.Location != null ? i.Location.StorageDevice.Device.Name : null,
                StockId = i.Location != null ? i.Location.StorageDevice.Device.StockId : null,
                StockName = i.Location != null ? i.Location.StorageDevice.Device.Stock.Name : null,
            });
        }

        /// <summary>
        /// Only instances whose Update reports success are returned. Updates that match no stored
        /// instance are skipped without notice.
        /// </summary>
        public IEnumerable<SerializedItemInstance> UpdateStatusMany(IEnumerable<SerializedItemInstanceUpdateStatus> updates)
        {
            // Keys join ItemId and SerialNumber, so item "A" with serial "7" gives "A|7".
            // ToDictionary throws if two updates share the same pair.
            var dict = updates.ToDictionary(x => x.ItemId + "|" + x.SerialNumber);
            var updatedInstances = new List<SerializedItemInstance>();
            foreach (var i in Get().Where(x => dict.Keys.Contains(x.ItemId + "|" + x.SerialNumber)))
            {
                i.InstanceStatus = dict[i.ItemId + "|" + i.SerialNumber].Status;
                bool success = Update(i, i.Id);
                if (success)
                {
                    updatedInstances.Add(i);
                }
            }

            return updatedInstances;
        }

        /// <summary>
        /// Sends nothing if there is no item, the item does not track lots, the lot number did not
        /// change, or the instance has no location.
        /// </summary>
        public void CreateLotChangeEvents(SerializedItemInstance instance, Item item, string lotNumberPrevious)
        {
            if (item == null || !item.HasLotNumbersTracking || instance.LotNumber == lotNumberPrevious || string.IsNullOrWhiteSpace(instance.StockLocationId))
                return;

            var assignment = GetAssignment(instance);

            // The old lot is withdrawn before the new lot is placed. "L1" to "L2" sends both
            // events, "" to "L2" sends only the placement, and "L1" to null sends only the
            // withdrawal.
            if (!string.IsNullOrWhiteSpace(lotNumberPrevious))
            {
                _eventSendingService.Send<WithdrawEvent>(assignment, 1, 1, instance.SerialNumber, lotNumberPrevious);
            }

            if (!string.IsNullOrWhiteSpace(instance.LotNumber))
            {
                _eventSendingService.Send<PlacementEvent>(assignment, 1, 0, instance.SerialNumber, instance.LotNumber);
            }
        }

        /// <summary>
        /// Returns the first assignment that matches both the item and the location, or null when
        /// no assignment matches or the instance has no location.
        /// </summary>
        private ItemLocationAssignment GetAssignment(SerializedItemInstance instance)
        {
            if(instance.StockLocationId==null)
            {
                return null;
            }

            return _locationAssignmentService.Get().Where(x => x.ItemId == instance.ItemId && x.LocationId == instance.StockLocationId).FirstOrDefault();
        }
    }
}
