/*
 * A transfer list between a central and a satellite stock on a device, with its items and the
 * quantities for and in transfer.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;
using System.Collections.Generic;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class TransferListView : IAuthorizedViewEntity
    {
        public string Id { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string CentralStockId { get; set; }
        public string CentralStockName { get; set; }
        public string SatelliteStockId { get; set; }
        public string SatelliteStockName { get; set; }
        /// <summary>
        /// Virtual, so a subclass may override how Items is provided.
        /// </summary>
        public virtual ICollection<TransferListItem> Items { get; set; }
        public int QuantityForTransfer { get; set; }
        public int QuantityInTransfer { get; set; }

        /// <summary>
        /// Returns a single entry tying this view's own Id to the TransferList type.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new AuthorizedViewInfo[]
            {
                new AuthorizedViewInfo(Id, typeof(TransferList))
            };
        }
    }
}
