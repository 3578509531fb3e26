/*
 * Row of a service list: its version, vendor and device by id and display text, stock name, and
 * the quantities waiting for service and at service.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Type = Eldatix.TorvaNia.Stock.ServiceList;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class ServiceListView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        /// <summary>
        /// Returns one AuthorizedViewInfo keyed by this list's own Id and the ServiceList type from
        /// the Type alias.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new AuthorizedViewInfo[]
            {
                new AuthorizedViewInfo(this.Id, typeof(Type))
            };
        }

        public int Version { get; set; }

        public string VendorId { get; set; }

        public string Vendor { get; set; }

        public string DeviceId { get; set; }

        public string Device { get; set; }

        public string Stock { get; set; }

        public int QuantityForService { get; set; }

        public int QuantityAtService { get; set; }
    }
}
