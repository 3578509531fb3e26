/*
 * Lists DeviceAcl's device keys for synchronization through SynchronizationAclEntityConfiguration,
 * a different base from the other stock configurations.
 */
using Eldatix.TorvaNia.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure.Stock
{
    public class DeviceAclEntityConfiguration : SynchronizationAclEntityConfiguration<DeviceAcl>
    {
        /// <summary>
        /// Unlike the EmptyValidationService used elsewhere, the validator here is injected and
        /// passed straight to the base, together with the name "DeviceAcl".
        /// </summary>
        public DeviceAclEntityConfiguration(IDataTransferStorage<DeviceAcl> service, IEntityValidationService<DeviceAcl> validator)
            : base(service, validator, typeof(DeviceAcl).Name)
        {
            HasProperty(x => x.DeviceId);
            HasProperty(x => x.InternalDeviceId);
        }
    }
}
