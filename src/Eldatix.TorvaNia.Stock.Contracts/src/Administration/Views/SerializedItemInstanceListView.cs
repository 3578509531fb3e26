/*
 * One row of a list of serialized item instances: serial number, status, last service date, and
 * where the instance sits (stock location, device, stock) by both id and name.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Type = Eldatix.TorvaNia.Stock.Item;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    using System;

    using Eldatix.TorvaNia.Stock.Lookups;

    public class SerializedItemInstanceListView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        public string ItemId { get; set; }

        /// <summary>
        /// Nullable, so a row may carry no version.
        /// </summary>
        public int? Version { get; set; }

        public string SerialNumber { get; set; }

        public DateTimeOffset? LastService { get; set; }

        public SerializedInstanceStatus? InstanceStatus { get; set; }

        public string StockLocationId { get; set; }

        public string StockLocationName { get; set; }

        public string DeviceId { get; set; }

        public string DeviceName { get; set; }

        public string StockId { get; set; }

        public string StockName { get; set; }

        /// <summary>
        /// Returns a single AuthorizedViewInfo keyed by ItemId, not by the instance's own Id.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[]
                       {
                           new AuthorizedViewInfo(this.ItemId, typeof(Type)),
                       };
        }
    }
}
