/*
 * Builds on the Acl synchronization base for storage device ACL entries and adds the device
 * reference as StorageDeviceId and InternalStorageDeviceId. typeof(StorageDeviceAcl).Name supplies
 * "StorageDeviceAcl" as the name.
 */
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class StorageDeviceAclEntityConfiguration : SynchronizationAclEntityConfiguration<StorageDeviceAcl>
    {
        public StorageDeviceAclEntityConfiguration(Domain.Services.Contracts.IDataTransferStorage<StorageDeviceAcl> service, IEntityValidationService<StorageDeviceAcl> validator)
            : base(service, validator, typeof(StorageDeviceAcl).Name)
        {
            HasProperty(x => x.StorageDeviceId);
            HasProperty(x => x.InternalStorageDeviceId);
        }
    }
}
