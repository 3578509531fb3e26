/*
 * Access control entry for one storage device; EntityId returns the string StorageDeviceId,
 * leaving InternalStorageDeviceId out of it.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock
{
    public class StorageDeviceAcl : Acl
    {
        public string StorageDeviceId { get; set; }

        public int InternalStorageDeviceId { get; set; }

        public virtual StorageDevice StorageDevice { get; set; }

        public override string EntityId
        {
            get
            {
                return this.StorageDeviceId;
            }
        }
    }
}
