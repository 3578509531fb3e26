using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock
{
    /// <summary>
    /// Transfer list from a central stock to a satellite stock through a device, with its items and
    /// its own access entries.
    /// </summary>
    public class TransferList : Entity, IAuthorizedEntity<TransferListAcl>
    {
        public string CentralStockId { get; set; }

        public string CentralStockName { get; set; }

        public string SatelliteStockId { get; set; }

        public string SatelliteStockName { get; set; }

        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public virtual ICollection<TransferListItem> Items { get; set; }

        public virtual ICollection<TransferListAcl> Acl { get; set; }
    }
}
