/*
 * Registers the ItemDeviceAssignment members that synchronize. These are the quantity limits and
 * order point, consignment and satellite ordering settings, service add-on data, and the item and
 * device links, each by id and internal id. The constructor passes storage, validator and the name
 * "ItemDeviceAssignment" to the SynchronizationEntityConfiguration base before any HasProperty
 * call.
 */
using System;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class ItemDeviceAssignmentEntityConfiguration : SynchronizationEntityConfiguration<ItemDeviceAssignment>
    {
        public ItemDeviceAssignmentEntityConfiguration(IDataTransferStorage<ItemDeviceAssignment> service, IEntityValidationService<ItemDeviceAssignment> validator)
            : base(service, validator, typeof(ItemDeviceAssignment).Name)
        {
            // MinQuantity, MaxQuantity and OrderPoint are registered as independent paths, and
            // nothing here checks how the three relate to each other.
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.MinQuantity));
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.MaxQuantity));
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.OrderPoint));
#pragma warning disable 612
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.IsConsignment));
#pragma warning restore 612
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.OrderDirectlyToSatellite));
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.ServiceAddonInformation));
            // The item and device links are registered in id-then-internal-id order. This matches
            // the pairing used for the parent in ItemCategory and for the item in
            // ItemCustomFieldValue.
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.ItemId));
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.ItemInternalId));
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.DeviceId));
            HasProperty((Expression<Func<ItemDeviceAssignment, object>>)((itemDeviceAssignment) => itemDeviceAssignment.DeviceInternalId));
        }
    }
}
