using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Integration;
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse.Integration
{
    public sealed class TrajectoryDeviceAccessSynchronizationService : TrajectoryDeviceAccessService
    {
        public TrajectoryDeviceAccessSynchronizationService(
            IStorageDeviceRepository storageDeviceRepository,
            IApexApiClientFactory apexApiClientFactory) : base(storageDeviceRepository, apexApiClientFactory)
        { }

        /// <summary>
        /// A user's own entry takes precedence over the group entry. With neither entry, access is
        /// granted; otherwise the entry must carry the Warehouse flag, the right that DeviceViewService
        /// lists as allowed on a device.
        /// </summary>
        protected override bool HasDeviceAccess(ICollection<DeviceAcl> deviceAcls, string userName, string userGroup)
        {
            var acl = deviceAcls.FirstOrDefault(a => a.Name == userName);
            acl = acl ?? deviceAcls.FirstOrDefault(a => a.Name == userGroup);
            return acl == null || acl.Permissions.HasFlag(AccessRight.Warehouse);
        }

        /// <summary>
        /// Stock areas follow the same rule: the user entry comes first, then the group entry. No
        /// entry means access, and otherwise Warehouse is required.
        /// </summary>
        protected override bool HasStockAccess(ICollection<StockAcl> stockAcls, string userName, string userGroup)
        {
            var acl = stockAcls.FirstOrDefault(a => a.Name == userName);
            acl = acl ?? stockAcls.FirstOrDefault(a => a.Name == userGroup);
            return acl == null || acl.Permissions.HasFlag(AccessRight.Warehouse);
        }
    }
}
