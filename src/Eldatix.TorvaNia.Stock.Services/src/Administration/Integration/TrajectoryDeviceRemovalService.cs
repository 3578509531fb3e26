/*
 * Subclass of TrajectoryDeviceAccessService whose two access checks return false for every ACL
 * collection, user name and group. The inherited logic therefore runs as if nobody had device or
 * stock access.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Services.Integration;

namespace Eldatix.TorvaNia.Stock.Services.Administration.Integration
{
    public sealed class TrajectoryDeviceRemovalService : TrajectoryDeviceAccessService
    {
        public TrajectoryDeviceRemovalService(
            IStorageDeviceRepository storageDeviceRepository,
            IApexApiClientFactory apexApiClientFactory)
            : base(storageDeviceRepository, apexApiClientFactory)
        {
        }

        /// <summary>
        /// The arguments are ignored, so even an empty or null collection gives the same answer.
        /// </summary>
        protected override bool HasDeviceAccess(ICollection<DeviceAcl> deviceAcls, string userName, string userGroup)
        {
            return false;
        }

        protected override bool HasStockAccess(ICollection<StockAcl> stockAcls, string userName, string userGroup)
        {
            return false;
        }
    }
}
