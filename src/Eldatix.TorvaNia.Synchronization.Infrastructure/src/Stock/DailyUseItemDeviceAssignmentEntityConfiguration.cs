/*
 * Lists the DailyUseItemDeviceAssignment members that take part in synchronization: quantity
 * thresholds, consignment and ordering flags, ServiceAddonInformation, item and device keys, and
 * LinkedEntityVersion.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DailyUseItemDeviceAssignmentEntityConfiguration : SynchronizationEntityConfiguration<DailyUseItemDeviceAssignment>
    {
        /// <summary>
        /// Only the storage service is injected. Validation is fixed to a new
        /// EmptyValidationService, and the base name resolves to "DailyUseItemDeviceAssignment".
        /// </summary>
        public DailyUseItemDeviceAssignmentEntityConfiguration(IDataTransferStorage<DailyUseItemDeviceAssignment> service)
            : base(service, new EmptyValidationService<DailyUseItemDeviceAssignment>(), typeof(DailyUseItemDeviceAssignment).Name)
        {
            HasProperty(x => x.MinQuantity);
            HasProperty(x => x.MaxQuantity);
            HasProperty(x => x.OrderPoint);
            HasProperty(x => x.IsConsignment);
            HasProperty(x => x.OrderDirectlyToSatellite);
            HasProperty(x => x.ServiceAddonInformation);
            HasProperty(x => x.ItemId);
            HasProperty(x => x.DeviceId);
            // LinkedEntityVersion is listed like any other member, with no AddedFromVersion
            // qualifier.
            HasProperty(x => x.LinkedEntityVersion);
        }
    }
}
