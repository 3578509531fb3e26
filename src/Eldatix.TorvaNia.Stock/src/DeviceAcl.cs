/*
 * Access control list for one device, reporting its DeviceId as the overridden EntityId.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.Stock
{
    public class DeviceAcl : Acl
    {
        public string DeviceId { get; set; }

        public int InternalDeviceId { get; set; }

        public virtual Device Device { get; set; }

        public override string EntityId => this.DeviceId;
    }
}
